using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Syriren.Tests.Desktop
{
    /// <summary>
    /// The desktop as a user starts it: the host stand-in (stubs/SilverlightHost) in a process of its own, serving the
    /// built ClientBin, with its page data in a folder of the test's; the user's commands go to its standard input.
    /// </summary>
    internal static class HostProcess
    {
#if DEBUG
        private const string Configuration = "Debug";
#else
        private const string Configuration = "Release";
#endif

        internal static string Repo()
        {
            DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Syriren.sln"))) dir = dir.Parent;
            Assert.NotNull(dir);
            return dir.FullName;
        }

        internal static string NewData()
        {
            string data = Path.Combine(Path.GetTempPath(), "syriren-desktop-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            return data;
        }

        /// <summary>Starts the desktop (debug: desktop mode), runs the commands, quits, and returns what the host printed.</summary>
        internal static string Run(string data, bool debug, params string[] commands)
        {
            return RunWith(data, debug, new string[0], commands);
        }

        /// <summary>The same, with more options for the host (e.g. --service-data).</summary>
        internal static string RunWith(string data, bool debug, string[] hostArgs, params string[] commands)
        {
            string repo = Repo();
            ProcessStartInfo psi = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            foreach (string a in new[] { Path.Combine(repo, "stubs", "SilverlightHost", "bin", Configuration, "net10.0", "SilverlightHost.dll"),
                                         "--clientbin", Path.Combine(repo, "ClientBin"), "--port", "0", "--data", data })
                psi.ArgumentList.Add(a);
            if (debug) { psi.ArgumentList.Add("--init"); psi.ArgumentList.Add("debug=true"); }
            foreach (string a in hostArgs) psi.ArgumentList.Add(a);
            psi.Environment.Remove("SYRIREN_ISOSTORE");
            using (Process p = Process.Start(psi))
            {
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                foreach (string c in commands) p.StandardInput.WriteLine(c);
                p.StandardInput.WriteLine("quit");
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000), "the host did not quit");
                return output;
            }
        }
    }
}
