using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using SilverlightHost;
using Xunit;

namespace Syriren.Tests
{
    // The host stand-in (stubs/SilverlightHost) with a tiny application of this test assembly, loaded by --app from a
    // ClientBin folder the test lays out: start, page script, HTTP, and a user's commands.
    [Collection("SilverlightStandIn")]
    public class HostTests
    {
        private static Host StartHost(out string folder)
        {
            folder = Path.Combine(Path.GetTempPath(), "syriren-host-test-" + Guid.NewGuid().ToString("N"));
            string clientBin = Path.Combine(folder, "ClientBin");
            Directory.CreateDirectory(clientBin);
            File.Copy(typeof(HostTestApp).Assembly.Location, Path.Combine(clientBin, "Syriren.Tests.dll"));
            var options = HostOptions.Parse(new[]
            {
                "--clientbin", clientBin, "--port", "0", "--data", Path.Combine(folder, "data"),
                "--app", "Syriren.Tests:Syriren.Tests.HostTestApp", "--init", "debug=true,who=tester",
            });
            var host = new Host(options, null);
            host.Start();
            return host;
        }

        [Fact]
        public void StartRunsStartupRecordsThePageScriptAndServesClientBin()
        {
            int before = HostTestApp.Startups;
            var host = StartHost(out string folder);
            try
            {
                Assert.Equal(before + 1, HostTestApp.Startups);
                Assert.Equal("tester", HostTestApp.LastInit);
                Assert.Contains("SLPageLoaded", host.PageCalls);
                Assert.Equal(new Uri(host.BaseUri, "ClientBin/Syriren.Tests.xap"), Application.Current.Host.Source);

                using var http = new HttpClient();
                byte[] served = http.GetByteArrayAsync(new Uri(host.BaseUri, "ClientBin/syriren.tests.dll")).Result;
                Assert.Equal(File.ReadAllBytes(Path.Combine(host.ClientBin, "Syriren.Tests.dll")), served);
                Assert.Equal(System.Net.HttpStatusCode.NotFound, http.GetAsync(new Uri(host.BaseUri, "ClientBin/Missing.dll")).Result.StatusCode);
            }
            finally { host.Stop(); Directory.Delete(folder, true); }
        }

        [Fact]
        public void CommandsTypeClickShowTheTreeAndReloadThroughThePage()
        {
            var host = StartHost(out string folder);
            try
            {
                host.Command("type input World");
                Assert.Contains("clicked ok", host.Command("click ok"));
                string tree = host.Command("tree");
                Assert.Contains("status TextBlock Text=\"hello World\"", tree);
                Assert.Contains("input TextBox Text=\"World\"", tree);

                Assert.Contains("checked check", host.Command("check check"));
                Assert.Contains("check CheckBox Content=\"remember\" IsChecked=True", host.Command("tree check"));

                // the page calls SL.Call; the app asks the page to reload it (LoadingMainSL): a new App starts
                host.Command("SL.Call Reload");
                Assert.Contains("LoadingMainSL", host.PageCalls);
                Assert.Equal(2, host.Starts);
                Assert.Equal(2, host.PageCalls.Count(c => c == "SLPageLoaded"));
                Assert.Contains("status TextBlock Text=\"start\"", host.Command("tree status"));

                Assert.Contains("no element named nothing", host.Command("click nothing"));
            }
            finally { host.Stop(); Directory.Delete(folder, true); }
        }
    }

    /// <summary>A tiny Silverlight application for the host's tests.</summary>
    public class HostTestApp : Application
    {
        public static int Startups;
        public static string LastInit;

        public HostTestApp()
        {
            Startup += (s, e) =>
            {
                Interlocked.Increment(ref Startups);
                LastInit = e.InitParams.TryGetValue("who", out string who) ? who : null;
                RootVisual = new HostTestPage();
            };
        }
    }

    [ScriptableType]
    public class HostTestPage : UserControl
    {
        private readonly TextBlock _status = new TextBlock { Name = "status", Text = "start" };
        private readonly TextBox _input = new TextBox { Name = "input" };

        public HostTestPage()
        {
            var ok = new Button { Name = "ok", Content = "OK" };
            ok.Click += (s, e) => _status.Text = "hello " + _input.Text;
            var panel = new StackPanel { Name = "panel" };
            panel.Children.Add(_status);
            panel.Children.Add(_input);
            panel.Children.Add(ok);
            panel.Children.Add(new CheckBox { Name = "check", Content = "remember" });
            Content = panel;
            HtmlPage.RegisterScriptableObject("SL", this);
            Loaded += (s, e) => HtmlPage.Window.Invoke("SLPageLoaded");
        }

        [ScriptableMember]
        public void Call(string page, string parms)
        {
            _status.Text = page + ":" + parms;
            if (page == "Reload") HtmlPage.Window.Invoke("LoadingMainSL");
        }
    }
}
