using System;
using System.IO;
using Syriren.Tests.Desktop;

namespace Syriren.Tests.Manage
{
    /// <summary>
    /// A service stand-in of the test's own (its data folder, the first free core port of 4502-4532, no HTTP) and the
    /// host stand-in starting 016's App with the page's query pointing the sign-in at that port.
    /// </summary>
    internal sealed class SignInService : IDisposable
    {
        public const string App = "Syriren.Manage.MemberList:Syriren.Manage.MemberList.App";
        public static readonly string[] SignInAlice = { "wait 3000", "type tbID alice", "type pbPasswd alice123", "click btLogin", "wait 2500" };

        public readonly CoreService.Server Server = new CoreService.Server();
        public readonly string Data = Path.Combine(Path.GetTempPath(), "signin-test-" + Guid.NewGuid().ToString("N"));

        public SignInService()
        {
            for (int port = 4502; ; port++)
            {
                try { Server.Start(Data, port, 0, 0); return; }
                catch (Exception) when (port < 4532) { }
            }
        }

        public string[] HostOptions(string data)
        {
            return new[] { "--clientbin", Path.Combine(HostProcess.Repo(), "ClientBin"), "--port", "0", "--data", data,
                           "--app", App, "--query", "port=" + Server.TcpPort };
        }

        /// <summary>016's App in a host process of its own: runs the commands and returns what the host printed.</summary>
        public string Host(string data, params string[] commands)
        {
            return HostProcess.RunWith(data, false, new[] { "--app", App, "--query", "port=" + Server.TcpPort }, commands);
        }

        public void Dispose()
        {
            Server.Stop();
            try { Directory.Delete(Data, true); } catch (IOException) { }
        }
    }
}
