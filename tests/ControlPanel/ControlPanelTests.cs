using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using Syriren.Tests.Desktop;
using Xunit;

namespace Syriren.Tests.ControlPanel
{
    /// <summary>
    /// 018's App as the host stand-in starts it (--app), signing in to a service stand-in of the test's own (its port in
    /// the page's query): the control password, the panels loading and saving through the core engine, the search and
    /// the menu, and LogLevel's event and log lists.
    /// </summary>
    public class ControlPanelTests
    {
        private const string App = "Syriren.Options.ControlPanel:Syriren.Options.ControlPanel.App";

#if DEBUG
        private const string Configuration = "Debug";
#else
        private const string Configuration = "Release";
#endif

        /// <summary>Starts the App against the service, lets it sign in, runs the commands, quits; what the host printed.</summary>
        internal static string Run(CoreServiceFixture service, string data, params string[] commands)
        {
            return Run(service.Port, data, commands);
        }

        internal static string Run(int servicePort, string data, params string[] commands)
        {
            string repo = HostProcess.Repo();
            ProcessStartInfo psi = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false,
            };
            foreach (string a in new[] { Path.Combine(repo, "stubs", "SilverlightHost", "bin", Configuration, "net10.0", "SilverlightHost.dll"),
                                         "--clientbin", Path.Combine(repo, "ClientBin"), "--port", "0", "--data", data, "--quiet-http",
                                         "--app", App, "--query", "port=" + servicePort })
                psi.ArgumentList.Add(a);
            psi.Environment.Remove("SYRIREN_ISOSTORE");
            using (Process p = Process.Start(psi))
            {
                p.ErrorDataReceived += (s, e) => { };
                p.BeginErrorReadLine();
                p.StandardInput.WriteLine("wait 1500");
                foreach (string c in commands) p.StandardInput.WriteLine(c);
                p.StandardInput.WriteLine("quit");
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(60000), "the host did not quit");
                return output;
            }
        }

        /// <summary>The line of the tree that holds all the given parts, or null.</summary>
        private static string Line(string output, params string[] parts)
        {
            return output.Split('\n').FirstOrDefault(l => parts.All(p => l.Contains(p)));
        }


        [Fact]
        public void ControlPassword_AWrongOneIsAskedAgain_TheRightOneOpensThePanel()
        {
            using (CoreServiceFixture service = new CoreServiceFixture())
            {
                service.Server.Store.Data.ControlPassword = "secret7";
                string output = Run(service, HostProcess.NewData(),
                    "type pbAuthPasswd wrong", "click btSubmit", "wait 300", "tree WinPromptPasswdAndAuth",
                    "type pbAuthPasswd secret7", "click btSubmit", "wait 1000", "tree");

                string prompt = output.Substring(output.IndexOf("WinPromptPasswdAndAuth", StringComparison.Ordinal));
                Assert.Contains("授权密码错误", prompt.Substring(0, prompt.IndexOf("clicked btSubmit", StringComparison.Ordinal)));
                string panel = output.Substring(output.LastIndexOf("clicked btSubmit", StringComparison.Ordinal));
                Assert.DoesNotContain("WinPromptPasswdAndAuth", panel);
                Assert.NotNull(Line(panel, "_title TextBlock", "控制面板"));
                Assert.NotNull(Line(panel, "aiSystem AccordionItem", "系统"));
                Assert.NotNull(Line(panel, "aiNetwork AccordionItem", "网络"));
                Assert.NotNull(Line(panel, "slider Slider Value=3"));   // the service's log level 2
                Assert.NotNull(Line(panel, "tbLocalEnd TextBox", "49152"));
                Assert.NotNull(Line(panel, "tbPublicIP TextBlock", "127.0.0.1"));   // ConnectStatus: the service's network info
            }
        }

        [Fact]
        public void EveryPanel_ShowsTheServiceValue_AndApplyKeepsTheNewOne()
        {
            using (CoreServiceFixture service = new CoreServiceFixture())
            {
                ServiceDataSeed(service);
                string data = HostProcess.NewData();
                string first = Run(service, data,
                    "tree settingPage",
                    "type slider 3", "check rbEnable", "type pbPassword newpass", "type pbConfirm newpass",
                    "select cbGWMode 1", "check serviceAccount/rbCustom", "type serviceAccount/tbUser carol", "type tbDomain LAB",
                    "select cbArithmetic 0", "check rbLocalCustom", "type tbLocalBegin 3000", "type tbLocalEnd 3100",
                    "check natPortMap/rbCustom", "type tbInner 7000", "type tbOuter 7001", "check cbTCPOnly true",
                    "click btApply", "wait 300");

                Assert.NotNull(Line(first, "slider Slider Value=2"));
                Assert.NotNull(Line(first, "rbDisable RadioButton", "IsChecked=True"));
                Assert.NotNull(Line(first, "cbGWMode ComboBox SelectedIndex=0"));
                Assert.NotNull(Line(first, "tbUser TextBox", "\"alice\""));
                Assert.NotNull(Line(first, "cbArithmetic ComboBox SelectedIndex=2"));
                Assert.NotNull(Line(first, "tbLocalBegin TextBox", "\"2000\""));
                Assert.NotNull(Line(first, "tbInner TextBox", "\"1234\""));
                Assert.NotNull(Line(first, "cbTCPOnly CheckBox", "IsChecked=False"));

                CoreService.ServiceData d = service.Server.Store.Data;
                Assert.Equal(2u, d.LogLevel);
                Assert.True(d.RemoteControl);
                Assert.Equal("newpass", d.ControlPassword);
                Assert.True(d.Settings._gatewayEnabled);
                Assert.Equal("LAB\\carol", d.LogonUser);
                Assert.Equal(Syriren.Domain.Coree.LocalSettings.EncryptionType.None, d.Settings._encryptType);
                Assert.Equal(3000, d.Settings._udpAllowBegin);
                Assert.Equal(3100, d.Settings._udpAllowEnd);
                Assert.True(d.UdpMapped);
                Assert.Equal(7000, d.UdpInner);
                Assert.Equal(7001, d.UdpOuter);
                Assert.True(d.Settings._onlyUseTcp);

                // a new start signs in with the new control password the panel kept, and shows the new values
                string again = Run(service, data, "tree settingPage");
                Assert.DoesNotContain("WinPromptPasswdAndAuth", again);
                Assert.NotNull(Line(again, "slider Slider Value=3"));
                Assert.NotNull(Line(again, "rbEnable RadioButton", "IsChecked=True"));
                Assert.NotNull(Line(again, "cbGWMode ComboBox SelectedIndex=1"));
                Assert.NotNull(Line(again, "tbUser TextBox", "carol"));
                Assert.NotNull(Line(again, "cbArithmetic ComboBox SelectedIndex=0"));
                Assert.NotNull(Line(again, "tbLocalEnd TextBox", "\"3100\""));
                Assert.NotNull(Line(again, "tbOuter TextBox", "\"7001\""));
                Assert.NotNull(Line(again, "cbTCPOnly CheckBox", "IsChecked=True"));
            }
        }

        private static void ServiceDataSeed(CoreServiceFixture service)
        {
            CoreService.ServiceData d = service.Server.Store.Data;
            d.LogLevel = 1;
            d.LogonUser = "alice";
            d.Settings._encryptType = Syriren.Domain.Coree.LocalSettings.EncryptionType.Aes256;
            d.Settings._udpAllowBegin = 2000;
            d.Settings._udpAllowEnd = 2100;
            d.UdpMapped = true;
            d.UdpInner = 1234;
            d.UdpOuter = 1235;
        }

        [Fact]
        public void RefusedValues_MarkTheirPanels_OthersSave_OkClosesOnlyOnSuccess()
        {
            using (CoreServiceFixture service = new CoreServiceFixture())
            {
                string output = Run(service, HostProcess.NewData(),
                    "check rbLocalCustom", "type tbLocalBegin 12a", "check rbEnable", "type pbPassword one1", "type pbConfirm two2",
                    "select cbGWMode 1", "click btOk", "wait 300",
                    "tree udpPortRange/bdTitle", "tree remoteAccess/bdTitle", "tree gatewayMode/bdTitle",
                    "tree settingPage/tbConfirmError", "tree settingPage/scroll",
                    "type tbLocalBegin 1200", "type pbConfirm one1", "click btOk", "wait 500", "tree");

                Assert.Contains("[MessageBox] 格式错误: 通讯端口: 输入的端口无效", output);
                string[] titles = output.Split('\n').Where(l => l.StartsWith("bdTitle Border")).ToArray();
                Assert.Equal(3, titles.Length);
                Assert.Contains("Background=#88FF0000", titles[0]);   // udpPortRange
                Assert.Contains("Background=#88FF0000", titles[1]);   // remoteAccess
                Assert.DoesNotContain("Background", titles[2]);       // gatewayMode saved
                Assert.Null(Line(output, "tbConfirmError TextBlock", "Visibility=Collapsed"));
                Assert.NotNull(Line(output, "scroll ScrollViewer VerticalOffset=110"));   // the first failed panel, below LogLevel
                Assert.True(service.Server.Store.Data.Settings._gatewayEnabled);

                // mended: OK saves both and closes the window
                string after = output.Substring(output.LastIndexOf("clicked btOk", StringComparison.Ordinal));
                Assert.Null(Line(after, "settingPage SettingPage"));
                Assert.Equal(1200, service.Server.Store.Data.Settings._udpAllowBegin);
                Assert.Equal("one1", service.Server.Store.Data.ControlPassword);
            }
        }

        [Fact]
        public void Cancel_ClosesWithoutSaving()
        {
            using (CoreServiceFixture service = new CoreServiceFixture())
            {
                string output = Run(service, HostProcess.NewData(), "select cbGWMode 1", "click btCancel", "wait 500", "tree");
                Assert.Null(Line(output.Substring(output.IndexOf("clicked btCancel", StringComparison.Ordinal)), "settingPage SettingPage"));
                Assert.False(service.Server.Store.Data.Settings._gatewayEnabled);
            }
        }

        [Fact]
        public void RemoteAccessSwitchedOff_TheNextStartPassesWithoutAPrompt()
        {
            using (CoreServiceFixture service = new CoreServiceFixture())
            {
                service.Server.Store.Data.RemoteControl = true;
                service.Server.Store.Data.ControlPassword = "secret7";
                string data = HostProcess.NewData();
                Run(service, data, "type pbAuthPasswd secret7", "click btSubmit", "wait 1000", "check rbDisable", "click btOk", "wait 500");
                Assert.False(service.Server.Store.Data.RemoteControl);

                string again = Run(service, data, "wait 1000", "tree");
                Assert.DoesNotContain("WinPromptPasswdAndAuth", again);
                Assert.NotNull(Line(again, "rbDisable RadioButton", "IsChecked=True"));
            }
        }

        [Fact]
        public void SearchFiltersTheSections_AndAMenuEntryScrollsToItsSection()
        {
            using (CoreServiceFixture service = new CoreServiceFixture())
            {
                string output = Run(service, HostProcess.NewData(),
                    "click aiNetwork/ListBoxItem#2/TextBlock", "wait 300", "tree settingPage/scroll",
                    "type tbSerach 端口", "wait 200", "tree settingPage/spSetting");

                // LogLevel 110, RemoteAccess 150, GatewayMode 70, ServiceAccount 150, EncryptArithmetic 70 above UDPPortRange
                Assert.NotNull(Line(output, "scroll ScrollViewer VerticalOffset=550"));
                string filtered = output.Substring(output.IndexOf("typed into tbSerach", StringComparison.Ordinal));
                string[] lines = filtered.Split('\n');
                Func<string, string> sectionOf = panel => lines.SkipWhile(l => !l.Contains(panel)).Skip(1).First();
                Assert.Contains("Visibility=Collapsed", sectionOf("logLevel LogLevel"));
                Assert.Contains("Visibility=Collapsed", sectionOf("gatewayMode GatewayMode"));
                Assert.DoesNotContain("Visibility=Collapsed", sectionOf("udpPortRange UDPPortRange"));
            }
        }

        [Fact]
        public void LogLevelLinks_WhenTheEventsCannotBeDownloaded_ListNoneAndRaiseNoError()
        {
            using (CoreServiceFixture service = new CoreServiceFixture())
            {
                string output = Run(service, HostProcess.NewData(), "click btGoEvent", "wait 1500", "tree dgEvent");
                Assert.NotNull(Line(output, "dgEvent DataGrid"));
                Assert.DoesNotContain("error: ", output);
            }
        }

        [Fact]
        public void LogLevelLinks_ListTheServiceEventsNewestFirst_AndItsLogFilesToDownload()
        {
            // the engine asks the service's HTTP port 19293 (012 CoreEngine.HttpHost), so this service takes it
            CoreService.Server server = new CoreService.Server();
            string data = HostProcess.NewData();
            DateTime end = DateTime.Now.AddSeconds(60);
            for (int port = 4502; ; port = port == 4532 ? 4502 : port + 1)
            {
                try { server.Start(Path.Combine(data, "service"), port, 19293, 0); break; }
                catch (Exception) when (DateTime.Now < end) { System.Threading.Thread.Sleep(100); }
            }
            try
            {
                File.WriteAllText(Path.Combine(data, "service", "log", "older.log"), "an older log");
                string output = Run(server.TcpPort, data, "select cbGWMode 1", "click btApply",
                    "click btGoEvent", "wait 1500", "tree dgEvent", "click btGoLog", "wait 500", "tree dgLog", "click dgLog/HyperlinkButton#2");

                string[] events = output.Split('\n').Where(l => l.Contains("Description=")).ToArray();
                Assert.Contains("设置已修改：core settings", events[0]);
                Assert.Contains("控制密码验证通过", events[1]);
                Assert.Contains("核心服务已启动，端口 " + server.TcpPort, events.Last());
                Assert.NotNull(Line(output, "Name=\"coreservice.log\""));
                // each file's row: name, size and date, and its download link opens the file's address
                Assert.NotNull(Line(output, "TextBlock Text=\"12.00B\""));
                string url = "http://127.0.0.1:19293/log/older.log";
                Assert.NotNull(Line(output, "page: navigate " + url));
                using (var http = new System.Net.Http.HttpClient())
                    Assert.Equal("an older log", http.GetStringAsync(url).Result);
            }
            finally { server.Stop(); }
        }
    }
}
