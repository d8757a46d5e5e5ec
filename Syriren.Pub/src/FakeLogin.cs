/*
 * ILoginProxy implementation with no session: the engine and controller getters, typed and
 * untyped, return null, ID is empty and LogOut does nothing.
 */
using Syriren.Domain.Coree;
using System;

namespace Syriren
{
    public class FakeLogin:ILoginProxy
    {
        #region ILoginProxy 成员
        public object GetCoreEngine()
        {           
            return null;
        }

        public object GetAccountController()
        {
            return null;
        }

        /// <summary>
        /// These events can only be raised inside this class, and nothing here raises them, so
        /// subscribed handlers never run.
        /// </summary>
        public event EventHandler OnLogOut;

        public event EventHandler OnConnectionClosed;

        public event EventHandler DetectBlock;

        public event EventHandler OnlineSuccess;
        public void LogOut()
        {
        }

        public string ID
        {
            get { return string.Empty; }
        }

        public ICoreEngine CoreEngine
        {
            get { return null; }
        }

        public IPrivateAccountController AccountController
        {
            get { return null; }
        }

        #endregion
    }
}
