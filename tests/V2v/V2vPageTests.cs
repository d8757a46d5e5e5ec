/*
 * Runs the V2v page in separate host processes. Each test builds text command scripts,
 * HostProcess.RunWith runs them in one process against the shared CoreServiceFixture's service,
 * and its output is searched with string assertions. That output contains the trees printed by
 * "tree", "error:" lines and "page:" actions. SignIn and BobsPublicFolder are prefix scripts
 * joined in front of each test's own commands. The fixture is shared, so tests that change its
 * data restore the data in finally. These changes are a group's privilege, a drive's free space
 * and the chunk delay.
 */
using System;
using System.IO;
using System.Linq;
using Syriren.Tests.Desktop;
using Xunit;

namespace Syriren.Tests.V2v
{
    /// <summary>
    /// The V2v page (022 with 025's AccessPeer page) as the desktop loads it with SL.Call SelfControl, signed in as
    /// alice against the service stand-in, whose peers bob and carol share folders (bob: Public, and Private with
    /// download password bob-private, upload password bob-upload).
    /// </summary>
    [Collection("CoreService")]
    public class V2vPageTests
    {
        /// <summary>
        /// The final wait gives the page time to load the peer list before later commands select in
        /// it.
        /// </summary>
        private static readonly string[] SignIn =
            { "SL.Call SelfControl", "wait 3000", "type tbID alice", "type pbPasswd alice123", "click btLogin", "wait 5000" };
        /// <summary>
        /// Public is opened twice: first the share, then the folder of the same name inside it.
        /// This is the same pattern as the \\bob\Private\Private path in the upload test.
        /// </summary>
        private static readonly string[] BobsPublicFolder =
            { "select lbPeers bob", "wait 1000", "select lbFiles Public", "click btnOpen", "wait 1000", "select lbFiles Public", "click btnOpen", "wait 1000" };

        private readonly CoreServiceFixture _service;

        public V2vPageTests(CoreServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// The store's folder for drive C: stands for that drive in the page's file dialogs.
        /// </summary>
        private string Drive { get { return _service.Server.Store.DriveFolder("C:"); } }

        /// <summary>C:\0V2v (first on drive C:) with report.txt ("old", the name of one of bob's files) and up.txt.</summary>
        private string LocalFolder()
        {
            string folder = Path.Combine(Drive, "0V2v");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "report.txt"), "old");
            File.WriteAllText(Path.Combine(folder, "up.txt"), "upload me");
            return folder;
        }

        /// <summary>
        /// A fresh data folder for each run, so nothing saved by an earlier run carries over.
        /// </summary>
        private string Run(bool debug, params string[][] commands)
        {
            return RunIn(HostProcess.NewData(), debug, commands);
        }

        /// <summary>
        /// Takes the data folder from the caller, so several runs can share saved settings. The
        /// query carries the fixture's ports. The debug option adds --init debug=true.
        /// </summary>
        private string RunIn(string data, bool debug, params string[][] commands)
        {
            string query = "port=" + _service.Port + "&http=" + _service.Server.HttpPort;
            string[] options = debug ? new[] { "--query", query, "--init", "debug=true" } : new[] { "--query", query };
            return HostProcess.RunWith(data, false, options, commands.SelectMany(c => c).ToArray());
        }

        [Fact]
        public void SelfControl_SignsInAndShowsTheUsersV2vPage()
        {
            // "tree Page#2" prints the second Page element, which is the V2v page after sign-in.
            string output = Run(false, SignIn, new[] { "tree Page#2" });
            Assert.Contains("tbID TextBlock Text=\"alice\"", output);
            Assert.Contains("tbAlias TextBlock Text=\"Alice\"", output);
            Assert.Contains("lstMenu ListBox", output);
            Assert.Contains("- ListBoxItem Content=\"bob\"", output);
        }

        [Fact]
        public void SelfControl_AGroupWithoutTheV2vRightGetsTheWarningAndADisabledPage()
        {
            CoreService.Group group = _service.Server.Store.Data.Groups.Single(g => g.Uin == 100);
            uint privilege = group.Privilege;
            // Clears only the 0x80 bit of group 100. finally restores the saved value, even when
            // Run throws.
            group.Privilege &= ~0x80u; // V2VABLE
            string output;
            try { output = Run(false, SignIn, new[] { "tree" }); }
            finally { group.Privilege = privilege; }
            Assert.Contains("Text=\"Your group has no right to use file transfer\"", output);
            Assert.Contains("cclV2vContent ContentControl IsEnabled=False", output);
        }

        [Fact]
        public void Logout_AsksUnlessToldNotToSignsOutAndBringsTheSignInBackForAnotherUser()
        {
            // Both runs use this data folder, so the "do not confirm" choice from the first run
            // still holds in the second.
            string data = HostProcess.NewData();
            string[] logout = { "click expLogOut", "click hybLogout", "wait 1000", "tree WinLogOutConfirm" };
            string first = RunIn(data, false, SignIn, logout, new[] { "click WinLogOutConfirm/btnCancel", "wait 1000", "tree Page#2" },
                logout, new[] { "check cbDoNotConfirm", "click WinLogOutConfirm/btnOk", "wait 2000", "tree MainPage" },
                new[] { "type tbID bob", "type pbPasswd bob123", "click btLogin", "wait 5000", "tree Page#2" });
            // Splitting at the Page and MainPage trees gives four parts. They are the first
            // confirm dialog, alice's page with the second dialog, the sign-in page, and bob's
            // page.
            string[] parts = first.Split(new[] { "\n- Page\n", "\n- MainPage\n" }, StringSplitOptions.None);
            Assert.Contains("cbDoNotConfirm CheckBox", parts[0]);
            Assert.Contains("tbID TextBlock Text=\"alice\"", parts[1]);
            Assert.Contains("- LoginPage", parts[2]);
            Assert.DoesNotContain("Signing out...", parts[2]);
            Assert.Contains("tbID TextBlock Text=\"bob\"", parts[3]);
            Assert.Contains("- ListBoxItem Content=\"alice\"", parts[3]);

            // No confirm dialog appears now, so looking it up prints an error, and the sign-in
            // page comes back.
            string second = RunIn(data, false, SignIn, logout, new[] { "wait 2000", "tree MainPage" });
            Assert.Contains("error: no element named WinLogOutConfirm", second);
            Assert.Contains("- LoginPage", second);
        }

        [Fact]
        public void AccessPeerEntry_OpensTheSharingPageInAWindow()
        {
            // Runs with debug on and opens the menu entry by its text.
            string output = Run(true, SignIn, new[] { "select menus#2 文件共享下载", "wait 3000", "tree Syriren.V2v.AccessPeer.Page" });
            Assert.Contains("Syriren.V2v.AccessPeer.Page Pop", output);
            // carol must appear after the line for the popup, so the peer list is inside the
            // shared-folder window.
            Assert.Contains("- ListBoxItem Content=\"carol\"", output.Substring(output.IndexOf("Syriren.V2v.AccessPeer.Page Pop")));
        }

        [Fact]
        public void Home_OpensBobsPublicShareAndAsksForThePrivateOnesPassword()
        {
            string output = Run(false, SignIn, BobsPublicFolder, new[]
            {
                "tree lbFiles", "click btnUp", "wait 1000", "click btnUp", "wait 1000", "select lbFiles Private", "click btnOpen", "wait 1500",
                "type tbInputBox wrong", "click bInputOk", "wait 1500", "tree", "select lbFiles Private", "click btnOpen", "wait 1500",
                "type tbInputBox bob-private", "click bInputOk", "wait 1500", "tree homePage",
            });
            Assert.Contains("cbFile CheckBox Content=\"report.txt\"", output);
            Assert.Contains("TextBlock Text=\"The password is wrong\"", output);
            Assert.DoesNotContain("error:", output);
            // The tree output doubles backslashes, so the path \\bob\Private shows as four
            // backslashes, then "bob", then two backslashes.
            Assert.Contains("tbPath TextBlock Text=\"\\\\\\\\bob\\\\Private\"", output);
        }

        [Fact]
        public void Download_TwoFilesToTheDefaultPathSavesAsOverAFileOfTheSameNameAndNeedsTheSpace()
        {
            string saved = Path.Combine(Drive, "SyrirenDownload");
            // Earlier downloads are removed, so the existence checks prove the files came from
            // this run.
            foreach (string f in new[] { "movie.avi", "report.txt" }) if (File.Exists(Path.Combine(saved, f))) File.Delete(Path.Combine(saved, f));
            string local = LocalFolder();

            string output = Run(false, SignIn, BobsPublicFolder, new[]
            {
                "check cbFile#2", "check cbFile#3", "click btnDownload", "wait 1500", "tree", "click btnOk", "wait 3000",
                "check cbFile#2 false", "click btnSaveAs", "wait 1500", "click btnBrowse", "wait 1500", "click FileTreeItem#2", "wait 1000",
                "click FileTreeItem#3", "wait 1000", "click SyrirenOpenFileDialog/btnOk", "wait 1500", "click WinDownloadAs/btnOk", "wait 1500",
                "tree WinReplace", "click btnReplace", "wait 3000",
            });
            Assert.Contains("tbSavePath TextBox Text=\"C:\\\\SyrirenDownload\"", output);
            Assert.True(File.Exists(Path.Combine(saved, "movie.avi")));
            Assert.True(File.Exists(Path.Combine(saved, "report.txt")));
            Assert.Contains("btnRename Button Content=\"Rename\" Visibility=Collapsed", output);
            // The saved file replaced the local report.txt in C:\0V2v, which held "old" before, so
            // it now has bob's 64 KiB.
            Assert.Equal(64 * 1024, new FileInfo(Path.Combine(local, "report.txt")).Length);

            // with 1000 bytes free on C: the movie (1 MB) is refused
            File.Delete(Path.Combine(saved, "movie.avi"));
            // Only 1000 bytes are reported free on C:. finally removes that entry, so other tests
            // see the usual free space.
            _service.Server.Store.Data.DriveFree["C:"] = 1000;
            try { output = Run(false, SignIn, BobsPublicFolder, new[] { "check cbFile#2", "click btnDownload", "wait 1500", "click btnOk", "wait 500", "tree" }); }
            finally { _service.Server.Store.Data.DriveFree.Remove("C:"); }
            Assert.Contains("Text=\"There is not enough free space on the disk\"", output);
            Assert.Contains("tbFreeSize TextBlock Text=\"1000.00B\"", output);
        }

        [Fact]
        public void Transfers_PauseResumeStopAndOpenTheFolderAndTheHistoryDeletesAFinishedOne()
        {
            string saved = Path.Combine(Drive, "SyrirenDownload");
            foreach (string f in new[] { "movie.avi", "report.txt" }) if (File.Exists(Path.Combine(saved, f))) File.Delete(Path.Combine(saved, f));
            int delay = CoreService.V2vServer.ChunkDelayMs;
            // Each chunk is slowed to 150 ms, so the movie stays in progress long enough to pause
            // it. The original delay is restored in finally.
            CoreService.V2vServer.ChunkDelayMs = 150; // movie.avi (1 MB) takes about 5 s
            string output;
            try
            {
                output = Run(false, SignIn, BobsPublicFolder, new[]
                {
                    "check cbFile#3", "click btnDownload", "wait 1500", "click btnOk", "wait 1500", "check cbFile#3 false",
                    "check cbFile#2", "click btnDownload", "wait 1500", "click btnOk", "wait 500", "click btnTransfers",
                    "click lbRecvFilelist/Image#3", "wait 1000", "tree lbRecvFilelist", "wait 1000", "tree lbRecvFilelist",
                    "click lbRecvFilelist/Image#3", "wait 1000", "tree lbRecvFilelist", "click lbRecvFilelist/Image#4", "wait 2000", "tree lbRecvFilelist",
                    "click lbRecvFilelist/HyperlinkButton",
                    "click btnHistory", "wait 1000", "tree dgHistory", "select dgHistory 0", "key dgHistory Delete", "wait 500", "tree dgHistory",
                });
            }
            finally { CoreService.V2vServer.ChunkDelayMs = delay; }
            // Each tree of lbRecvFilelist becomes one part, in the order the script printed them.
            string[] lists = output.Split(new[] { "lbRecvFilelist ListBox" }, StringSplitOptions.None).Skip(1).ToArray();
            // Takes the last TextBlock line containing "%", which is the progress shown in that
            // list.
            string Progress(string list) { return list.Split('\n').Last(l => l.Contains("TextBlock Text=\"") && l.Contains("%")).Trim(); }
            // paused: the movie's progress stays; resumed: it goes on; stopped: it leaves the list, the report stays
            Assert.Equal(Progress(lists[0]), Progress(lists[1]));
            Assert.NotEqual(Progress(lists[1]), Progress(lists[2]));
            Assert.Contains("Items=1", lists[3].Split('\n')[0]);
            Assert.Contains("HyperlinkButton Content=\"report.txt\"", lists[3]);
            Assert.Contains("page: SelectFileInExplorer C:\\SyrirenDownload\\report.txt", output);
            // Each printed history grid is reduced to its rows, the lines starting with "  [",
            // joined with "|".
            string[] history = output.Split(new[] { "dgHistory DataGrid" }, StringSplitOptions.None).Skip(1)
                .Select(h => string.Join("|", h.Split('\n').Skip(1).TakeWhile(l => l.StartsWith("  [")))).ToArray();
            Assert.Contains("Name=\"report.txt\"", history[0]);
            // Deleting a row leaves the second grid with exactly one row fewer than the first.
            Assert.Equal(history[0].Split('|').Length - 1, history[1].Split('|').Length);
        }

        [Fact]
        public void Share_AddsAPublicReadOnlyShareFolderThatTheListShows()
        {
            // A random suffix, so each run adds a share under a new name.
            string name = "Docs" + Guid.NewGuid().ToString("N").Substring(0, 6);
            LocalFolder();
            string output = Run(false, SignIn, new[]
            {
                "click btnShares", "wait 1000", "click btnAddShare", "wait 1000", "type txtName " + name, "check rbPublicReadOnly",
                "click WinAddVFolder/btnOk", "wait 1500", "tree WinAddShare",
                // drive C: in the picker's tree, then a click on its folder 0V2v in the viewer
                "click WinAddShare/FileTreeItem#2", "wait 1500", "click WinAddShare/lbFile/ListBoxItem/Grid", "click WinAddShare/btnOk", "wait 1500", "tree lbShares",
            });
            Assert.Contains("- WinAddShare", output);
            Assert.Contains("ListBoxItem Content=\"" + name + " (Public)\"", output);
            // The service records the share under alice with the single item C:\0V2v.
            Assert.Equal(new[] { @"C:\0V2v" }, _service.Server.V2v.Data.Shares["alice"].Vfolders.Single(f => f.Name == name).Items);
        }

        [Fact]
        public void Upload_AFileIntoTheOpenFolderOfBobsShareThatTakesUploads()
        {
            LocalFolder();
            // \\bob\Private\Private is the folder peers/bob/Private, beside plan.txt
            string target = Path.Combine(_service.Data, "peers", "bob", "Private", "up.txt");
            // Any earlier upload is removed, so the final read proves this run wrote the file.
            if (File.Exists(target)) File.Delete(target);

            Run(false, SignIn, new[]
            {
                "select lbPeers bob", "wait 1000", "select lbFiles Private", "click btnOpen", "wait 1500", "type tbInputBox bob-private",
                "click bInputOk", "wait 1500", "select lbFiles Private", "click btnOpen", "wait 1500", "click btnUpload", "wait 1500", "click FileTreeItem#2", "wait 1000", "click FileTreeItem#3",
                "wait 1000", "click lbFile/ListBoxItem#2/Grid", "click SyrirenOpenFileDialog/btnOk", "wait 1500",
                "type tbInputBox bob-upload", "click bInputOk", "wait 3000",
            });
            // The file in bob's Private folder has up.txt's text.
            Assert.Equal("upload me", File.ReadAllText(target));
        }
    }
}
