using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Syriren.Tests.SilverlightStandIn;
using Xunit;

namespace Syriren.Tests
{
    // The Silverlight stand-in (stubs/Silverlight) and the XAML build step (build/): a page built from its XAML,
    // the UI dispatcher's timer, and isolated-storage settings that outlive a restart.
    [Collection("SilverlightStandIn")]
    public class SilverlightStandInTests
    {
        class Model { public string Caption { get; set; } }

        [Fact]
        public void LoadComponentBuildsTheNamedTreeAndWiresClick()
        {
            var panel = StandInHost.Run(() => new TestPanel { DataContext = new Model { Caption = "hello" } });
            StandInHost.Run(() =>
            {
                Assert.Equal(300, panel.ActualWidth);
                Assert.IsType<Grid>(panel.LayoutRoot);
                Assert.Same(panel.LayoutRoot, panel.Content);
                Assert.Equal(2, panel.LayoutRoot.RowDefinitions.Count);
                Assert.Equal(1, Grid.GetRow(panel.okButton.Parent as FrameworkElement));
                Assert.Equal("HELLO", panel.title.Text);
                Assert.Equal(Color.FromArgb(0xFF, 0x3A, 0x6E, 0xA5), ((SolidColorBrush)panel.title.Foreground).Color);
                Assert.Equal("idle", panel.status.Text);
                Assert.Same(panel.okButton, panel.FindName("okButton"));
            });
            StandInHost.Click(panel.okButton);
            StandInHost.Run(() => Assert.Equal("clicked 1", panel.status.Text));

            // the storyboard ends at once and raises Completed on the dispatcher
            var completed = new ManualResetEventSlim();
            StandInHost.Run(() => { panel.fadeOut.Completed += (s, e) => completed.Set(); panel.fadeOut.Begin(); });
            Assert.True(completed.Wait(5000));
            StandInHost.Run(() => Assert.Equal(0.0, panel.LayoutRoot.Opacity));
        }

        [Fact]
        public void DispatcherTimerTicksOnTheUiThread()
        {
            var ticked = new ManualResetEventSlim();
            bool onUi = false;
            StandInHost.Run(() =>
            {
                var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(20) };
                timer.Tick += (s, e) => { onUi = Deployment.Current.Dispatcher.CheckAccess(); timer.Stop(); ticked.Set(); };
                timer.Start();
            });
            Assert.True(ticked.Wait(5000));
            Assert.True(onUi);
        }

        [Fact]
        public void IsolatedStorageSettingsSurviveARestart()
        {
            string folder = Path.Combine(Path.GetTempPath(), "syriren-isostore-test-" + Guid.NewGuid().ToString("N"));
            string old = Environment.GetEnvironmentVariable("SYRIREN_ISOSTORE");
            Environment.SetEnvironmentVariable("SYRIREN_ISOSTORE", folder);
            try
            {
                StandInHost.ReloadIsolatedStorage();
                var settings = IsolatedStorageSettings.ApplicationSettings;
                settings["Language"] = "zh-CN";
                settings["Logins"] = new Dictionary<string, string> { { "alice", "secret" } };
                settings.Save();

                StandInHost.ReloadIsolatedStorage();
                var again = IsolatedStorageSettings.ApplicationSettings;
                Assert.NotSame(settings, again);
                Assert.Equal("zh-CN", again["Language"]);
                Assert.True(again.TryGetValue("Logins", out Dictionary<string, string> logins));
                Assert.Equal("secret", logins["alice"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SYRIREN_ISOSTORE", old);
                StandInHost.ReloadIsolatedStorage();
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }
}
