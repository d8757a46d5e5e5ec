using System;
using System.Windows.Browser;

namespace Syriren.Domain.Coree
{
    /// <summary>
    /// The applications of this machine that the account offers (IPrivateAccountController.LocalApps): each call asks
    /// the hosting page, which starts the application, by the call's name and arguments. The page answers the call's
    /// result code (0 when started); a page without the function gives ERROR_FAILED.
    /// </summary>
    public class LocalApp : ILocalApp
    {
        public const uint ERROR_FAILED = 0xFFFFFFFF;

        private static uint Call(string name, params object[] args)
        {
            try
            {
                object ret = HtmlPage.Window.Invoke(name, args);
                return ret == null ? 0 : Convert.ToUInt32(ret);
            }
            catch (InvalidOperationException)
            {
                return ERROR_FAILED;
            }
        }

        public UInt32 OpenDirectory(String path) { return Call("OpenDirectory", path); }
        public UInt32 SelectFileInExplorer(String path) { return Call("SelectFileInExplorer", path); }

        public UInt32 RunApp(String commandline, bool waitExitCode, bool noWindows, bool lowPrivilege, Int32 sessionId, String workstation, String desktop, out UInt32 exitCode)
        {
            exitCode = 0;
            return Call("RunApp", commandline, waitExitCode, noWindows, lowPrivilege, sessionId, workstation, desktop);
        }

        public UInt32 RunApp(String commandline) { return Call("RunApp", commandline); }
        public UInt32 RunAppInBack(String commandline) { return Call("RunAppInBack", commandline); }
        public UInt32 PingSync(UInt32 ip) { return Call("PingSync", ip); }
        public UInt32 NetworkNeighborSync(UInt32 ip) { return Call("NetworkNeighborSync", ip); }
        public UInt32 RemoteDesktopSync(UInt32 ip) { return Call("RemoteDesktopSync", ip); }
        public UInt32 RemoteControlConnectSync(UInt32 ip) { return Call("RemoteControlConnectSync", ip); }
        public UInt32 ConferenceJoinSync(UInt32 ip) { return Call("ConferenceJoinSync", ip); }
        public UInt32 TeamspeakStart() { return Call("TeamspeakStart"); }
        public UInt32 TeamspeakJoinSync(UInt32 ip, String myNickName) { return Call("TeamspeakJoinSync", ip, myNickName); }
    }
}
