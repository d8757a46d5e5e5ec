using System;
using Syriren.Domain.Coree;

namespace Syriren.Obravo
{
    /// <summary>
    /// The signed-in account as 018's ObravoPassword sees it: the cached password and the group password change, which
    /// goes through the account controller of the current login (ILned.ChangePasswdAsync).
    /// </summary>
    public class Model
    {
        static Model()
        {
            Current = new Model();
        }

        public static Model Current { get; private set; }

        /// <summary>
        /// The password the user signed in with; null until one is cached.
        /// </summary>
        public string CachePasswd { get; set; }

        /// <summary>
        /// Asks the account to change its password to newPasswd, then calls back with null when the request was taken,
        /// or with the reason it was not. The new password becomes the cached one.
        /// </summary>
        public void LNSetGroupPasswd(uint adminUin, string oldPasswd, string newPasswd, Action<Exception> callback)
        {
            Exception error = null;
            try
            {
                ILned account = SyrirenProxy.Login.AccountController as ILned;
                if (account == null || !account.ChangePasswdAsync(newPasswd))
                    error = new InvalidOperationException("the password change was not sent");
                else
                    CachePasswd = newPasswd;
            }
            catch (Exception ex)
            {
                error = ex;
            }
            callback(error);
        }
    }
}
