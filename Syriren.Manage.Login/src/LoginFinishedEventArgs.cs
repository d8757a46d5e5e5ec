using System;
using Syriren.Domain.Coree;

namespace Syriren.Manage.Login
{
    /// <summary>
    /// A finished sign-in: whether it succeeded, the signed-in account's controller and its id.
    /// </summary>
    public class LoginFinishedEventArgs : EventArgs
    {
        public bool Success { get; private set; }
        public IPrivateAccountController AccountController { get; private set; }
        public string ID { get; private set; }

        public LoginFinishedEventArgs(bool success, IPrivateAccountController accountController, string id)
        {
            Success = success;
            AccountController = accountController;
            ID = id;
        }
    }
}
