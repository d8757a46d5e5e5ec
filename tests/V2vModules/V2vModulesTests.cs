/*
 * Drives the desktop host through scripted UI steps to test the older V2v modules against a core
 * service created for this class alone, with alice as the bound account and dave added as an extra
 * auto-send peer. Each test writes its input files into the service's drive C folder or the host
 * data folder and runs HostProcess with a list of commands. It then checks both the printed output
 * and the bytes that reach each peer's Received folder. The printed output includes HTTP fetches
 * of module assemblies, element trees and message boxes. page.json in the host folder carries the
 * service's V2v port, so the host talks to this service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Syriren.Domain.V2v2;
using Syriren.Tests.Desktop;
using Xunit;

namespace Syriren.Tests.V2vModules
{
    /// <summary>
    /// The modules on the older static V2v API (023 AccessGateway, 022 ShortPage, 030 SendRecvFile) through the desktop
    /// as App starts them, against a service stand-in of their own: this machine is bound to alice, whose auto-send
    /// peers are bob, carol and dave (dave is in another group, so a file cannot reach him).
    /// </summary>
    [Collection("CoreService")]
    public sealed class V2vModulesTests : IDisposable
    {
        /// <summary>
        /// A service of its own, not the shared collection fixture, so the account and peer changes
        /// below do not leak into other tests; Dispose shuts it down.
        /// </summary>
        private readonly CoreServiceFixture _service = new CoreServiceFixture();
        private readonly string _host = HostProcess.NewData();

        public V2vModulesTests()
        {
            CoreService.Server server = _service.Server;
            server.Store.Data.BoundAccount = "alice";
            server.Store.Data.Accounts.Add(new CoreService.Account { Uin = 2001, Id = "dave", Password = "dave123", Ip = "10.9.0.5", Group = 200, Alias = "Dave" });
            server.V2v.Data.AutoSendPeers.Add("dave");
            // The host reads this V2v port from page.json, which points its modules at this
            // class's service.
            File.WriteAllText(Path.Combine(_host, "page.json"), "{\"v2vPort\": " + server.V2vPort + "}");
        }

        public void Dispose()
        {
            _service.Dispose();
            // An IOException during cleanup is swallowed so it never fails a test.
            try { Directory.Delete(_host, true); } catch (IOException) { }
        }

        /// <summary>alice's own engine (another V2v client of this machine) sends a file of her C: drive to bob, to the end.</summary>
        private void AliceSendsToBob(string name, int size)
        {
            // The file sits in the service's drive C folder, so the engine sees it as C:\name.
            Directory.CreateDirectory(Path.Combine(_service.Data, "drives", "C"));
            File.WriteAllBytes(Path.Combine(_service.Data, "drives", "C", name), new byte[size]);
            Self engine = new Self();
            ManualResetEventSlim connected = new ManualResetEventSlim();
            engine.OnConnected += e => connected.Set();
            engine.ConnectAsync("127.0.0.1", (ushort)_service.Server.V2vPort);
            Assert.True(connected.Wait(10000));
            Assert.Equal(0u, engine.Auth(Syriren.Net.IPAddress.fromString("10.8.0.2"), "alice"));
            // bob-recv is the receive password for bob, the same one the desktop types in
            // SendRecvFile_SendsAFileToBob.
            Assert.Equal(0u, engine.send(Syriren.Net.IPAddress.fromString("10.8.0.3"), @"C:\" + name, "bob-recv"));
            Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> finished = null;
            // Polls finished history every 200 ms, up to 100 times (about 20 s), until a record
            // appears; exactly one must be there.
            for (int i = 0; i < 100 && (finished == null || finished.Count == 0); i++)
            {
                Thread.Sleep(200);
                Assert.Equal(0u, engine.GetAllFinished(false, out finished));
            }
            Assert.Single(finished);
            engine.Close();
        }

        private string Inbox(string peer, string name)
        {
            return Path.Combine(_service.Data, "peers", peer, "Received", name);
        }

        [Fact]
        public void AccessGateway_SendsAFileToTheAutoSendPeersWithPauseAndResumeAndListsEachPeer()
        {
            string file = Path.Combine(_host, "big.bin");
            // 4 MiB of data from a fixed seed, large enough that the upload is still running when
            // bPause is clicked.
            byte[] content = new byte[4 * 1024 * 1024];
            new Random(17).NextBytes(content);
            File.WriteAllBytes(file, content);

            string output = HostProcess.Run(_host, false, "SL.Call AccessGateway 0", "wait 3000", "tree lbPeers",
                "pick " + file, "click bSelectFile", "click bSend", "click bPause", "wait 1500", "tree pbUpload", "wait 1000", "tree pbUpload",
                "click bResume", "wait 8000", "tree agContent");
            Assert.Contains("GET /ClientBin/Syriren.V2v.AccessGateway.dll 200", output);
            Assert.Contains("\"bob (Bob) 10.8.0.3\"", output);
            Assert.Contains("\"dave (Dave) 10.9.0.5\"", output);
            // paused: the upload stands still, then goes on to the end
            string[] paused = output.Split('\n').Where(l => l.StartsWith("pbUpload ProgressBar")).ToArray();
            Assert.Equal(2, paused.Length);
            Assert.Equal(paused[0], paused[1]);
            Assert.DoesNotContain("Value=100", paused[0]);
            Assert.Contains("tbUpload TextBlock Text=\"big.bin uploaded\"", output);
            Assert.Contains("Text=\"bob (Bob) 10.8.0.3: Completed\"", output);
            Assert.Contains("Text=\"carol (Carol) 10.8.0.4: Completed\"", output);
            // Only the start of dave's line is checked, up to Failed.
            Assert.Contains("Text=\"dave (Dave) 10.9.0.5: Failed", output);
            Assert.Equal(content, File.ReadAllBytes(Inbox("bob", "big.bin")));
            Assert.Equal(content, File.ReadAllBytes(Inbox("carol", "big.bin")));
        }

        [Fact]
        public void AccessGateway_TheLanguageBoxSwitchesThePageToChinese()
        {
            // Choosing entry 1 in languageSelect and reopening the page loads the resources
            // assembly and shows the Chinese button text.
            string output = HostProcess.Run(_host, false, "SL.Call AccessGateway 0", "wait 2000", "select languageSelect 1", "wait 2000",
                "SL.Call AccessGateway 0", "wait 2000", "tree agContent");
            Assert.Contains("bSelectFile Button Content=\"选择文件\"", output);
            Assert.Contains("GET /ClientBin/Syriren.V2v.AccessGateway.Lang.resources.dll 200", output);
        }

        [Fact]
        public void AccessGatewayStatus_ListsTheTransfers()
        {
            // A 300 KiB send comes first, so the status page has one finished transfer to list,
            // shown as 307200 bytes with the peer address.
            AliceSendsToBob("status.bin", 300 * 1024);
            string output = HostProcess.Run(_host, false, "SL.Call AccessGateway 1", "wait 3000", "tree agContent");
            Assert.Contains("GET /ClientBin/Syriren.V2v.SelfControl.PageRoot.dll 200", output);
            Assert.Contains("ListBoxItem Content=\"C:\\\\status.bin  Peer 10.8.0.3  307200  Completed\"", output);
        }

        [Fact]
        public void SendRecvFile_SendsAFileToBob()
        {
            Directory.CreateDirectory(Path.Combine(_service.Data, "drives", "C"));
            byte[] content = new byte[500 * 1024];
            new Random(30).NextBytes(content);
            File.WriteAllBytes(Path.Combine(_service.Data, "drives", "C", "send.bin"), content);
            // Entry 0 of the destination list is picked, and the content must arrive in bob's
            // inbox.
            string output = HostProcess.Run(_host, true, "select menus#2 文件发送接收", "wait 3000", "click bDestList",
                "select lbDestList 0", "click lbDestList", "type tbFile C:\\send.bin", "type tbPeerPd bob-recv", "click bSendFile",
                "wait 3000", "tree tbTip");
            Assert.Contains("GET /ClientBin/Syriren.V2v.SendRecvFile.dll 200", output);
            Assert.Contains("tbTip TextBlock Text=\"发送成功\"", output);
            Assert.Equal(content, File.ReadAllBytes(Inbox("bob", "send.bin")));
        }

        [Fact]
        public void SendRecvFile_AWrongReceivePasswordIsRefused()
        {
            Directory.CreateDirectory(Path.Combine(_service.Data, "drives", "C"));
            File.WriteAllBytes(Path.Combine(_service.Data, "drives", "C", "send.bin"), new byte[1000]);
            // Types bob's address directly with a wrong receive password; the tip shows the
            // failure text and nothing is written to bob's inbox.
            string output = HostProcess.Run(_host, true, "select menus#2 文件发送接收", "wait 3000", "type tbDest 10.8.0.3",
                "type tbFile C:\\send.bin", "type tbPeerPd wrong", "click bSendFile", "wait 2000", "tree tbTip");
            Assert.Contains("tbTip TextBlock Text=\"发送失败\"", output);
            Assert.False(File.Exists(Inbox("bob", "send.bin")));
        }

        [Fact]
        public void SendRecvFile_KeepsTheAutoReceiveSettingsAcrossARestart()
        {
            // The first run sets the local receive password and ticks both auto-receive boxes; the
            // service must then hold the password, and a second run must show both boxes checked
            // again.
            HostProcess.Run(_host, true, "select menus#2 文件发送接收", "wait 3000", "click bToggleOption", "type tbPasswd alice-recv",
                "click bSetLocalPs", "wait 1000", "check cbAutoRecv", "wait 1000", "check cbAutoRecvNotify", "wait 1000");
            CoreService.V2vShares alice = _service.Server.V2v.Data.Shares["alice"];
            Assert.Equal("alice-recv", alice.RecvAutoPasswd);
            string output = HostProcess.Run(_host, true, "select menus#2 文件发送接收", "wait 3000", "tree cbAutoRecv", "tree cbAutoRecvNotify");
            Assert.Contains("cbAutoRecv CheckBox Content=\"自动接收\" IsChecked=True", output);
            Assert.Contains("cbAutoRecvNotify CheckBox Content=\"自动接收时通知\" IsChecked=True", output);
        }

        [Fact]
        public void SendRecvFile_AsksForAnOfferedFileAcceptSavesItAndRefuseDropsIt()
        {
            // Offers arrive at about 4 s and 8.5 s: the first during the first 5 s wait and
            // answered OK, the second after answer cancel and answered Cancel.
            System.Threading.Tasks.Task offers = System.Threading.Tasks.Task.Run(() =>
            {
                Thread.Sleep(4000);
                _service.Server.V2v.Offer("bob", "Public/report.txt", "alice");
                Thread.Sleep(4500);
                _service.Server.V2v.Offer("carol", "Public/notes.txt", "alice");
            });
            string output = HostProcess.Run(_host, true, "select menus#2 文件发送接收", "wait 5000", "answer cancel", "wait 5000",
                "click bToggleFileList", "tree lbFileList");
            // Waits for the background offers to finish and rethrows any exception they raised.
            offers.Wait();
            Assert.Contains("[MessageBox] 接受文件: 10.8.0.3 向你发送文件 Public\\report.txt, 是否要接收? -> OK", output);
            Assert.Contains("[MessageBox] 接受文件: 10.8.0.4 向你发送文件 Public\\notes.txt, 是否要接收? -> Cancel", output);
            Assert.Contains("TextBlock Text=\"Public\\\\report.txt\"", output);
            Assert.Contains("ProgressBar Value=100", output);
            // 64.00KB is the 65536-byte report.txt as the file list shows it.
            Assert.Contains("TextBlock Text=\"64.00KB\"", output);
            Assert.DoesNotContain("TextBlock Text=\"Public\\\\notes.txt\"", output);
            // Accepted files are saved under C:\SyrirenDownload, which lives in the service's
            // drives/C folder.
            string saved = Path.Combine(_service.Data, "drives", "C", "SyrirenDownload");
            Assert.Equal(File.ReadAllBytes(Path.Combine(_service.Data, "peers", "bob", "Public", "report.txt")), File.ReadAllBytes(Path.Combine(saved, "report.txt")));
            Assert.False(File.Exists(Path.Combine(saved, "notes.txt")));
        }
    }
}
