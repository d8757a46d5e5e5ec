using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Syriren.Tests
{
    // Runs GardeRio's GardeRio.exe under mono as a user does, with the System.Printing
    // stand-in (stubs/Printing) spooling into a temp folder. Build Syriren.sln first.
    public class GardeRioTests
    {
#if DEBUG
        const string Configuration = "Debug";
#else
        const string Configuration = "Release";
#endif

        static string ExePath()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Syriren.sln")))
                dir = dir.Parent;
            Assert.NotNull(dir);
            string exe = Path.Combine(dir.FullName, "GardeRio", "bin", Configuration, "net48", "GardeRio.exe");
            Assert.True(File.Exists(exe), exe + " is missing: build Syriren.sln first");
            return exe;
        }

        static (int Code, string Output) Run(string spool, params string[] args)
        {
            var psi = new ProcessStartInfo("mono") { RedirectStandardOutput = true, UseShellExecute = false };
            psi.ArgumentList.Add(ExePath());
            foreach (string a in args) psi.ArgumentList.Add(a);
            psi.Environment["SYRIREN_PRINT_SPOOL"] = spool;
            using var p = Process.Start(psi);
            string output = p.StandardOutput.ReadToEnd();
            Assert.True(p.WaitForExit(60000), "GardeRio did not finish");
            return (p.ExitCode, output);
        }

        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "GardeRioTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void GardeRio_SpoolsAndDeletesXpsFile()
        {
            string dir = TempDir(), spool = Path.Combine(dir, "spool"), xps = Path.Combine(dir, "page.xps");
            byte[] bytes = { 0x50, 0x4B, 0x03, 0x04, 1, 2, 3 };
            File.WriteAllBytes(xps, bytes);
            var (code, output) = Run(spool, xps);
            Assert.Contains("SYRIREN Print Success", output);
            Assert.Equal(0, code);
            Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(spool, "page.xps")));
            Assert.False(File.Exists(xps));
        }

        [Fact]
        public void GardeRio_MissingFileFails()
        {
            string dir = TempDir();
            var (code, output) = Run(Path.Combine(dir, "spool"), Path.Combine(dir, "missing.xps"));
            Assert.Contains("SYRIREN Print Failed", output);
            Assert.Equal(1, code);
        }

        [Fact]
        public void GardeRio_NoArgumentPrintsUsage()
        {
            var (code, output) = Run(TempDir());
            Assert.Contains("GardeRio.exe xpsfilepath", output);
            Assert.Equal(1, code);
        }
    }
}
