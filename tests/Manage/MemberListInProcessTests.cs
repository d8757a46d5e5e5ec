/*
 * Runs two controls inside the in-process application host. Start launches a Host on fresh data
 * from a SignInService, then, on the UI thread, resets the User and MemberTree statics, stops the
 * app's own sign-in page and puts the created control alone into LayoutRoot. WaitFor polls the UI
 * thread until a lookup yields a value, so a test only touches a control once it has been built.
 * Tests then drive the UI through host.Command strings and StandInHost calls, and always Stop the
 * host in finally so the next test in the shared collection can start its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SilverlightHost;
using Syriren.Controls;
using Syriren.Controls.DataBuilder;
using Syriren.Manage.MemberList;
using Syriren.Tests.Desktop;
using Xunit;

namespace Syriren.Tests.Manage
{
    /// <summary>016's PeerPicker test page and 004's UserBuilder, shown in 016's App as the host stand-in starts it.</summary>
    [Collection("SilverlightStandIn")]
    public class MemberListInProcessTests
    {
        /// <summary>Starts 016's App, closes its own sign-in page, and shows the element that <paramref name="create"/> makes.</summary>
        private static Host Start(SignInService svc, Func<UIElement> create)
        {
            // Each start gets a new data folder from HostProcess.NewData, so settings stored by
            // other tests are not seen.
            Host host = new Host(HostOptions.Parse(svc.HostOptions(HostProcess.NewData())), null);
            host.Start();
            StandInHost.Run(() =>
            {
                // User and MemberTree keep static state across tests in the process; clearing it
                // before the control is created keeps an earlier sign-in from carrying over.
                User.Clear();
                MemberTree.Clear();
                // (014's class Syriren.Manage.Login hides the namespace of LoginPage here)
                object login = ((FrameworkElement)Application.Current.RootVisual).FindName("pgLogin");
                // Calling Clear on the app's sign-in page stops it before its grid is emptied; the
                // method is reached by reflection because the page's type is not named here.
                login.GetType().GetMethod("Clear").Invoke(login, null);
                Grid root = (Grid)((FrameworkElement)Application.Current.RootVisual).FindName("LayoutRoot");
                // After this the created element is the only child of LayoutRoot.
                root.Children.Clear();
                root.Children.Add(create());
            });
            return host;
        }

        private static T WaitFor<T>(Host host, Func<T> found) where T : class
        {
            T t = null;
            // Tries up to 40 times with a 250 ms host wait between tries, about 10 seconds in all,
            // before the null result fails the assertion below.
            for (int i = 0; i < 40 && (t = StandInHost.Run(found)) == null; i++) host.Command("wait 250");
            Assert.NotNull(t);
            return t;
        }

        [Fact]
        public void PeerPicker_TypedIdsAndAPickFromTheDropDown_RaiseOnSelectedWithThoseMembers()
        {
            using (SignInService svc = new SignInService())
            {
                // the account the test page signs in with
                svc.Server.Store.Data.Accounts.Add(new CoreService.Account { Uin = 1005, Id = "demo.sample.example", Password = "PASSWORD_PLACEHOLDER", Ip = "10.8.0.5", Group = 100, Alias = "Demo" });
                PeerPickerTestPage page = null;
                // The lambda runs on the UI thread inside Start and assigns page there, so page is
                // set by the time Start returns.
                Host host = Start(svc, () => page = new PeerPickerTestPage());
                try
                {
                    PeerPicker picker = WaitFor(host, () => ((Grid)page.FindName("gdContent")).Children.OfType<PeerPicker>().FirstOrDefault());
                    List<string> selected = new List<string>();
                    // The handler joins the selected IDs with ';', so each raise adds one entry
                    // and the list shows both how often OnSelected fired and with which members.
                    StandInHost.Run(() => picker.OnSelected += (s, e) => selected.Add(string.Join(";", picker.SelectedMembers.Select(m => m.ID))));

                    // Two IDs typed with '; ' between them and confirmed with Enter must raise one
                    // event carrying both, in typed order.
                    host.Command("type txtPeer bob; carol");
                    StandInHost.Key((UIElement)picker.FindName("txtPeer"), Key.Enter, ModifierKeys.None);
                    host.Command("wait 200");
                    Assert.Equal(new[] { "bob;carol" }, selected);

                    // Opening the drop-down, picking a grid row and closing it raises a second
                    // time with only the picked member, not the typed ones plus it.
                    host.Command("click btDropDown");
                    host.Command("select dataGrid admin");
                    host.Command("click btDropDown");
                    host.Command("wait 200");
                    Assert.Equal(new[] { "bob;carol", "admin" }, selected);
                }
                finally { host.Stop(); }
            }
        }

        [Fact]
        public void UserBuilder_AtTheAccountLevel_SignsInAndFillsTheUserWithItsGroupAndV2vAddress()
        {
            using (SignInService svc = new SignInService())
            {
                UserBuilder builder = null;
                // The builder is created at account level; Init below starts its sign-in, which
                // the typed ID and password then complete.
                Host host = Start(svc, () => builder = new UserBuilder(DataLevel.Account));
                try
                {
                    bool ready = false;
                    // The V2vInfoReady handler is attached before Init, so the event cannot be
                    // missed if it fires during the sign-in.
                    StandInHost.Run(() => { User.Current.V2vInfoReady += (s, e) => ready = true; builder.Init(); });
                    host.Command("wait 3000");
                    foreach (string c in new[] { "type tbID alice", "type pbPasswd alice123", "click btLogin", "wait 2500" }) host.Command(c);

                    Assert.True(ready);
                    Assert.Equal("10.8.0.2", StandInHost.Run(() => User.Current.Self.IP));
                    Assert.Equal("syriren-lab", StandInHost.Run(() => User.Current.Group.Name));
                    // IDs are sorted because only the set of group members is checked, not the
                    // order the group holds them in.
                    Assert.Equal(new[] { "admin", "alice", "bob", "carol" }, StandInHost.Run(() => User.Current.Group.Members.Select(m => m.ID).OrderBy(i => i).ToArray()));
                    Assert.Equal("alice", StandInHost.Run(() => SyrirenProxy.Login.ID));
                }
                finally { host.Stop(); }
            }
        }
    }
}
