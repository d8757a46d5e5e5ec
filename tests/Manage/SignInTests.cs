/*
 * Drives the member-list App through HostProcess, one host process per run, against a
 * SignInService of the test's own. Each run feeds scripted "wait", "type", "click", "check" and
 * "tree" commands and returns the printed output, and Line and Aliases pick the n-th printed
 * element, so every assertion depends on the order of the "tree" commands. Tests that change the
 * service during a run start the host on Task.Run, poll the store until the account's LastTime is
 * set, then send service commands. The password and remembered-account tests reuse one data folder
 * across two runs, so the second start reads what the first saved.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syriren.Tests.Desktop;
using Xunit;

namespace Syriren.Tests.Manage
{
    /// <summary>The sign-in (015) and the member tree (016) through 016's App as the host stand-in starts it.</summary>
    public class SignInTests
    {
        /// <summary>
        /// Leading whitespace is trimmed so indented tree lines match by their start, and
        /// ElementAt(n) takes the n-th match: n = 1 gives the line from the second "tree btLogin".
        /// With fewer than n + 1 matches it throws, which fails the test.
        /// </summary>
        private static string Line(string output, string startsWith, int n = 0)
        {
            return output.Split('\n').Select(l => l.TrimStart()).Where(l => l.StartsWith(startsWith)).ElementAt(n);
        }

        [Fact]
        public void ControlPassword_AWrongOneIsAskedForAgain_TheRightOnePassesAndIsKept()
        {
            using (SignInService svc = new SignInService())
            {
                // Set before the host starts, so the App asks for the authorization password
                // (pbAuthPasswd) before sign-in, and the first dump expects btLogin disabled.
                svc.Server.Store.Data.ControlPassword = "secret";
                string data = HostProcess.NewData();
                // The first "tree btLogin" comes before any password and the second after the
                // right one, which is what Line indexes 0 and 1 below read.
                string output = svc.Host(data, "wait 3000", "tree btLogin", "type pbAuthPasswd wrong", "click btSubmit", "tree tbError",
                    "type pbAuthPasswd secret", "click btSubmit", "tree btLogin");
                Assert.Contains("IsEnabled=False", Line(output, "btLogin Button"));
                Assert.Contains("tbError TextBlock Text=\"Wrong authorization password.", output);
                Assert.DoesNotContain("IsEnabled=False", Line(output, "btLogin Button", 1));

                // the next start passes with the saved password
                string next = svc.Host(data, "wait 3000", "tree btLogin");
                Assert.DoesNotContain("IsEnabled=False", Line(next, "btLogin Button"));
                // Since the second run shares the data folder, the kept password is used, and the
                // prompt's box must not appear at all.
                Assert.DoesNotContain("pbAuthPasswd", next);
            }
        }

        [Fact]
        public void SignIn_TheTreeListsTheGroupOnlineFirstWithAliases_AndFollowsOnlineAndAliasChanges()
        {
            using (SignInService svc = new SignInService())
            {
                // The host runs on a pool thread so this thread can change the service while the
                // host waits; the "wait 9000" between the two dumps gives the App time to receive
                // those changes.
                Task<string> run = Task.Run(() => svc.Host(HostProcess.NewData(),
                    SignInService.SignInAlice.Concat(new[] { "tree itemMyGroup", "wait 9000", "tree itemMyGroup" }).ToArray()));
                // once alice has signed in and the host has shown the tree, carol comes online and bob gets another alias
                CoreService.Account alice = svc.Server.Store.FindId("alice");
                // Polls up to 300 × 100 ms (30 s) for the signed-in account's LastTime to leave
                // zero; the extra 5 s covers SignInAlice's closing "wait 2500" and the first dump,
                // so the changes land after it.
                for (int i = 0; i < 300 && alice.LastTime == 0; i++) Thread.Sleep(100);
                Thread.Sleep(5000);
                svc.Server.Command("online carol on");
                svc.Server.Command("alias bob Bobby");
                // Result blocks until the host quits; an exception thrown inside RunWith arrives
                // wrapped in an AggregateException.
                string output = run.Result;

                string[] before = Aliases(output, 0), after = Aliases(output, 1);
                Assert.Equal(new[] { "Administrator", "Alice", "Bob", "Carol" }, before);
                // After Carol comes online she is expected before Bob, now shown as Bobby, so
                // online members are listed ahead of offline ones.
                Assert.Equal(new[] { "Administrator", "Alice", "Carol", "Bobby" }, after);
            }
        }

        [Fact]
        public void OnlineOnly_HidesOfflineMembers_FollowsOnlineChanges_AndOffShowsAll()
        {
            using (SignInService svc = new SignInService())
            {
                // The menu toggles online-only twice: on before the first two dumps, off again
                // before the third.
                Task<string> run = Task.Run(() => svc.Host(HostProcess.NewData(), SignInService.SignInAlice.Concat(new[] {
                    "click btMenu", "click btDisplayOnlineOnly", "tree itemMyGroup", "wait 9000", "tree itemMyGroup",
                    "click btMenu", "click btDisplayOnlineOnly", "tree itemMyGroup" }).ToArray()));
                CoreService.Account alice = svc.Server.Store.FindId("alice");
                for (int i = 0; i < 300 && alice.LastTime == 0; i++) Thread.Sleep(100);
                Thread.Sleep(5000);
                svc.Server.Command("online carol on");
                string output = run.Result;

                // Dump 0 has only the members online at sign-in, dump 1 adds Carol once she is
                // online, and dump 2, with the filter off, lists all four with offline Bob last.
                Assert.Equal(new[] { "Administrator", "Alice" }, Aliases(output, 0));
                Assert.Equal(new[] { "Administrator", "Alice", "Carol" }, Aliases(output, 1));
                Assert.Equal(new[] { "Administrator", "Alice", "Carol", "Bob" }, Aliases(output, 2));
            }
        }

        [Fact]
        public void OnlineOnly_ShowsAMemberListedAfterTheSignedInOnesSession()
        {
            using (SignInService svc = new SignInService())
            {
                // Bob is marked online in the store before the host starts, so he is already
                // online when alice's session begins.
                svc.Server.Store.FindId("bob").Online = true;
                string output = svc.Host(HostProcess.NewData(), SignInService.SignInAlice.Concat(new[] {
                    "click btMenu", "click btDisplayOnlineOnly", "tree itemMyGroup" }).ToArray());
                Assert.Equal(new[] { "Administrator", "Alice", "Bob" }, Aliases(output, 0));
            }
        }

        /// <summary>The alias (first text) of each shown member item in the n-th printed tree of itemMyGroup.</summary>
        private static string[] Aliases(string output, int n)
        {
            // Splitting on the element header leaves the text before the first dump at index 0, so
            // dump n is piece n + 1; fewer dumps than that throws IndexOutOfRangeException.
            string tree = output.Split(new[] { "itemMyGroup TreeViewItem" }, StringSplitOptions.None)[n + 1];
            // a hidden item's texts are left out
            tree = System.Text.RegularExpressions.Regex.Replace(tree, @"- TreeViewItem[^\n]*Visibility=Collapsed\n(\s+- (StackPanel|TextBlock)[^\n]*\n)*", "");
            // Each item prints its alias TextBlock first, so even indexes keep the aliases. The
            // prefix is cut and the closing quote trimmed, so "- TextBlock Text=\"Alice\"" gives
            // Alice; a line no longer than the prefix gives "".
            return tree.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("- TextBlock")).Where((l, i) => i % 2 == 0)
                .Select(l => l.Length > "- TextBlock Text=\"".Length ? l.Substring("- TextBlock Text=\"".Length).TrimEnd('"') : "").ToArray();
        }

        [Fact]
        public void SignIn_AWrongPasswordShowsTheFailure_AnEmptyIdIsRefused()
        {
            using (SignInService svc = new SignInService())
            {
                // The second attempt sends "type tbID" with no text, emptying the ID, and is
                // expected to show "Login failed" rather than the wrong-password message.
                string output = svc.Host(HostProcess.NewData(), "wait 3000", "type tbID alice", "type pbPasswd nope", "click btLogin", "tree tbStatus",
                    "type tbID", "type pbPasswd alice123", "click btLogin", "tree tbStatus", "tree gdContent");
                Assert.Equal("tbStatus TextBlock Text=\"Wrong account or password. Check them and log in again\"", Line(output, "tbStatus").TrimEnd());
                Assert.Equal("tbStatus TextBlock Text=\"Login failed\"", Line(output, "tbStatus", 1).TrimEnd());
                // No MemberTree anywhere in the output shows that neither attempt got past the
                // sign-in page.
                Assert.DoesNotContain("MemberTree", output);
            }
        }

        [Fact]
        public void NoService_TheSignInShowsTheConnectionFailure()
        {
            // a free port of the client's range, from the top (the services of the other tests take the first free ones)
            int port = 4529;
            // Walks down from 4529 and stops at the first port a loopback TcpListener can bind and
            // release, i.e. one nothing is listening on.
            for (; port > 4502; port--)
            {
                try { var l = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port); l.Start(); l.Stop(); break; }
                catch (System.Net.Sockets.SocketException) { }
            }
            // No SignInService is created, so nothing answers on that port and the App is expected
            // to report a connection failure and keep btLogin disabled.
            string output = HostProcess.RunWith(HostProcess.NewData(), false, new[] { "--app", SignInService.App, "--query", "port=" + port },
                "wait 3000", "tree pgLogin");
            Assert.Contains("tbStatus TextBlock Text=\"Local network connection failed", output);
            Assert.Contains("IsEnabled=False", Line(output, "btLogin Button"));
        }

        [Fact]
        public void Menu_OpensTheGroupMemberGrid_TheAllMemberGrid_AndTheGroupInfo_AndHoverShowsTheMemberCard()
        {
            using (SignInService svc = new SignInService())
            {
                // Three menu openings come before "tree popContent#1..#3", which print the three
                // popups in opening order; the item click then brings up the card that "tree
                // MemberInfo" prints.
                string output = svc.Host(HostProcess.NewData(), SignInService.SignInAlice.Concat(new[] {
                    "click btMenu", "click btListGroupMembers", "click btMenu", "click btListAllMembers", "click btMenu", "click btGroupInfo",
                    "tree popContent#1", "tree popContent#2", "tree popContent#3", "click itemMyGroup/TreeViewItem#3", "tree MemberInfo" }).ToArray());
                // Skip(1) drops the text before the first grid, so grids[0], [1] and [2] are the
                // group grid, the all-member grid and the group info.
                string[] grids = output.Split(new[] { "popContent Grid" }, StringSplitOptions.None).Skip(1).ToArray();
                Assert.Contains("[3] \"carol\"", grids[0]);
                Assert.Contains("[3] \"carol\"", grids[1]);
                foreach (string shown in new[] { "tbGroupName TextBlock Text=\"syriren-lab\"", "tbMaxUserCount TextBlock Text=\"20\"",
                                                 "tbCurrentUserCount TextBlock Text=\"4\"", "tbAdminID TextBlock Text=\"admin\"", "tbUin TextBlock Text=\"100\"" })
                    Assert.Contains(shown, grids[2]);
                // the member card of the item under the pointer
                string card = output.Substring(output.LastIndexOf("- MemberInfo"));
                // The card is cut from the last "- MemberInfo" onwards, so it belongs to the final
                // dump, and the clicked item's card is expected to be Bob's.
                Assert.Contains("tbAlias TextBlock Text=\"Bob\"", card);
                Assert.Contains("tbIP TextBlock Text=\"10.8.0.3\"", card);
            }
        }

        [Fact]
        public void RememberedAccount_TheNextStartOffersTheLastIdAndItsPassword()
        {
            using (SignInService svc = new SignInService())
            {
                string data = HostProcess.NewData();
                // The first run checks cbSavePasswd and waits 2 s after the click so the App can
                // save before quit; the second run on the same folder expects the ID, a masked
                // password and the box still checked.
                svc.Host(data, "wait 3000", "type tbID alice", "type pbPasswd alice123", "check cbSavePasswd", "click btLogin", "wait 2000");
                string next = svc.Host(data, "wait 3000", "tree pgLogin");
                Assert.Contains("tbID AutoCompleteBox Text=\"alice\"", next);
                Assert.Contains("pbPasswd PasswordBox Password=********", next);
                Assert.Contains("cbSavePasswd CheckBox Content=\"Remember password\" IsChecked=True", next);
            }
        }
    }
}
