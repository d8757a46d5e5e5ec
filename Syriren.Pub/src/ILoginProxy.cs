/*
 * Login session contract: core engine and account controller, each typed and as object, the
 * account ID, LogOut, and events for logout, closed connection, block detection and online
 * success.
 */
using System;
using Syriren.Domain.Coree;

namespace Syriren
{
    public interface ILoginProxy
    {
        ICoreEngine CoreEngine { get; }
        IPrivateAccountController AccountController { get; }
        object GetCoreEngine();
        object GetAccountController();
        
        string ID { get; }

        void LogOut();

        event EventHandler OnLogOut;
        event EventHandler OnConnectionClosed;
        event EventHandler DetectBlock;
        event EventHandler OnlineSuccess;
    }
}
