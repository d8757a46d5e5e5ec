/*
 * Drives the Manage module through the host process in desktop mode. It uses a service data folder
 * filled by CoreService.Store and passed with --service-data. SignIn types a user name and
 * password, clicks Login and waits, then runs the test's own commands. The output is checked for
 * page calls and tree dumps.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Syriren.Tests.Desktop
{
    /// <summary>The Manage module (014) in the desktop as App starts it, signing in through the host's page script
    /// against the service stand-in's accounts (its default data: group 100 with admin, alice, bob and carol).</summary>
    public class ManageTests
    {
        /// <summary>
        /// Each call makes a new folder, so two runs share service data only if they are given the
        /// same array.
        /// </summary>
        private static string[] ServiceData()
        {
            string folder = Path.Combine(HostProcess.NewData(), "service");
            new CoreService.Store(folder);
            return new[] { "--service-data", folder };
        }

        private static string SignIn(string user, string password, params string[] then)
        {
            string[] signIn = { "wait 2000", "type userName " + user, "type userps " + password, "click Login/Button", "wait 1000" };
            return HostProcess.RunWith(HostProcess.NewData(), true, ServiceData(), signIn.Concat(then).ToArray());
        }

        [Fact]
        public void Start_ShowsLogin_TheRememberedLoginFillsItsSavedPassword()
        {
            string data = HostProcess.NewData();
            string[] service = ServiceData();
            // The first run signs in with savePsCheck ticked and saves with SaveIso. The second
            // run reuses data and service, and types only the name.
            HostProcess.RunWith(data, true, service, "wait 2000", "type userName alice", "type userps alice123",
                "check savePsCheck", "click Login/Button", "wait 1000", "SL.Call SaveIso");

            string output = HostProcess.RunWith(data, true, service, "wait 2000", "tree Syriren.Manage.Page_SyrirenManager",
                "type userName alice", "click userps", "tree userps", "tree savePsCheck");
            Assert.Contains("- Login", output);
            Assert.Contains("[0] \"alice\"", output);
            // The password box must come up filled with the saved password, shown masked, and
            // savePsCheck ticked.
            Assert.Contains("userps PasswordBox Password=********", output);
            Assert.Contains("savePsCheck CheckBox Content=\"Save password\" IsChecked=True", output);
        }

        [Fact]
        public void Login_ListsTheGroupsMembers_AndAClickShowsOnesInfo()
        {
            // Clicking a member row makes the page fetch that peer and ShowPeerInfo show its name.
            // tree login must find nothing once signed in.
            string output = SignIn("bob", "bob123", "tree Syriren.Manage.Page", "click membersList/ListBoxItem#2/StackPanel", "tree ShowPeerInfo", "tree login");
            Assert.Contains("page: SyrirenLogin bob\n", output);
            Assert.Contains("page: GetPeerInfo 1003", output);
            Assert.Contains("page: GetGroupInfo 100", output);
            Assert.Contains("membersList ListBox SelectedIndex=-1 Items=4", output);
            string[] members = output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("- TextBlock Text=")).ToArray();
            // Every TextBlock line in the dumps must be one of the four members, in order, so no
            // other TextBlock may appear there.
            Assert.Equal(new[] { "admin", "alice", "bob", "carol" }.Select(n => "- TextBlock Text=\"" + n + "\""), members);
            Assert.Contains("MessageContent TextBlock Text=\"alice\"", output);
            Assert.Contains("no element named login", output);
        }

        [Fact]
        public void WrongPassword_IsRefused_AndTheLoginScreenStays()
        {
            string output = SignIn("bob", "nope", "tree Syriren.Manage.Page_SyrirenManager", "tree membersList");
            // A refused sign-in is reported to the page, fetches no peer and leaves the Login page
            // up, so membersList never exists.
            Assert.Contains("page: SyrirenLogin bob refused", output);
            Assert.DoesNotContain("GetPeerInfo", output);
            Assert.Contains("- Login", output);
            Assert.Contains("no element named membersList", output);
        }
    }
}
