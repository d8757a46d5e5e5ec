/*
 * Exercises the Self V2v engine end to end against the core service fixture. Each test gets a
 * fresh engine, which the constructor connects to the gateway port read from the service's
 * syriren.cfg and authenticates as alice at 10.8.0.2. Asynchronous calls go through Run, which
 * blocks on the argument's Completed event. Event-driven outcomes, such as finished transfers,
 * transfer errors and task states, are gathered into locked lists and polled with Until. Files are
 * checked on both ends: Here maps the engine's Windows paths into the service store, and peer
 * inboxes are read from the service data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Syriren.Domain.V2v2;
using Syriren.Net;
using Xunit;

namespace Syriren.Tests
{
    /// <summary>The V2v jobs through 013 Self against the service stand-in, signed in as alice (peers bob and carol).</summary>
    [Collection("CoreService")]
    public class V2vSelfTests : IDisposable
    {
        /// <summary>
        /// Engine result codes the tests compare against by name; other codes, such as those for a
        /// refused map or a stopped transfer, are written inline where they are expected.
        /// </summary>
        private const uint WrongPassword = 0xFE000006, UnknownPeer = 0xFE000004, FileNotExisted = 0xFE000010, IndexNotExist = 0xFE000016;
        /// <summary>
        /// Peer addresses in the engine's uint form, parsed once from dotted text and shared by
        /// every test.
        /// </summary>
        private static readonly uint Bob = IPAddress.fromString("10.8.0.3"), Carol = IPAddress.fromString("10.8.0.4");
        private readonly CoreServiceFixture _service;
        private readonly Self _engine = new Self();
        /// <summary>
        /// Eight hex characters of a new Guid, added to every path a test creates so tests sharing
        /// one service store never collide on file or folder names.
        /// </summary>
        private readonly string _id = Guid.NewGuid().ToString("N").Substring(0, 8);

        public V2vSelfTests(CoreServiceFixture service)
        {
            _service = service;
            // The gateway port is taken from the config text served over HTTP; the regex in the
            // connect call picks the digits after gw =.
            string cfg = new HttpClient().GetStringAsync("http://127.0.0.1:" + _service.Server.HttpPort + "/syriren.cfg").Result;
            ManualResetEventSlim done = new ManualResetEventSlim();
            uint ret = uint.MaxValue;
            // Auth runs inside OnConnected, once the socket is up; ret starts at uint.MaxValue so
            // a callback that never ran cannot pass for success.
            _engine.OnConnected += e => { ret = _engine.Auth(IPAddress.fromString("10.8.0.2"), "alice"); done.Set(); };
            _engine.ConnectAsync("127.0.0.1", ushort.Parse(Regex.Match(cfg, @"gw\s*=\s*(\d+)").Groups[1].Value));
            // Allows 10 s for connect plus auth; a timeout fails the test before the result is
            // read.
            Assert.True(done.Wait(10000));
            Assert.Equal(0u, ret);
            // ChunkDelayMs is static and shared by every test in the collection; setting it on
            // each construction undoes the slower value Transfer_PausesResumesAndStops sets.
            CoreService.V2vServer.ChunkDelayMs = 20;
        }

        public void Dispose() { _engine.Close(); }

        /// <summary>
        /// Turns a path as the engine sees it, such as C:\dl-&lt;id&gt;, into the real file behind
        /// it in the service store, so tests can create or inspect files there.
        /// </summary>
        private string Here(string windowsPath) { return _service.Server.Store.Resolve(windowsPath); }

        /// <summary>
        /// Runs one asynchronous engine call and blocks until its argument reports completion, then
        /// returns that argument so the caller can read Error and the results. The handler is
        /// attached before start, so a call that completes at once still releases the wait; after
        /// 10 s the test fails, naming the argument type.
        /// </summary>
        private static T Run<T>(T arg, Action<T> start) where T : AsyncArgs
        {
            ManualResetEventSlim done = new ManualResetEventSlim();
            arg.Completed += (s, a) => done.Set();
            start(arg);
            Assert.True(done.Wait(10000), arg.GetType().Name + " did not complete");
            return arg;
        }

        /// <summary>
        /// Polls the condition every 20 ms, at most 500 times (about 10 s), then asserts it once
        /// more so a late success still passes and a failure carries the given message.
        /// </summary>
        private static void Until(Func<bool> condition, string what)
        {
            for (int i = 0; i < 500 && !condition(); i++) Thread.Sleep(20);
            Assert.True(condition(), what);
        }

        [Fact]
        public void Browse_BobsPublicShare_AndHisPrivateOneNeedsItsPassword()
        {
            // Bob's folder list is keyed by share name; Public is open and Private is not.
            PeerBrowserVfolderArg vfolders = Run(new PeerBrowserVfolderArg(Bob), _engine.BrowserVfolderAsync);
            Assert.Equal(0u, vfolders.Error);
            Assert.True(vfolders.Vfolders["Public"].IsPublic);
            Assert.False(vfolders.Vfolders["Private"].IsPublic);

            // Public browses with no password; report.txt is 64 KiB, and docs has bit 0x10 set in
            // Attr, the same value the own-share test expects for a folder.
            PeerBrowserFilesArg files = Run(new PeerBrowserFilesArg(Bob, "Public", @"Public", ""), _engine.BrowserFilesAsync);
            Assert.Equal(0u, files.Error);
            Assert.Equal(64 * 1024UL, files.Files["report.txt"].FileSize);
            Assert.Equal(0x10u, files.Files["docs"].Attr & 0x10);

            // The private share's password is checked both directly and through a browse: admin is
            // refused with WrongPassword, and bob-private is accepted.
            Assert.Equal(WrongPassword, Run(new PeerCheckPasswdArg(Bob, "", "admin", 4), _engine.PeerCheckPasswdAsync).Error);
            Assert.Equal(0u, Run(new PeerCheckPasswdArg(Bob, "", "bob-private", 4), _engine.PeerCheckPasswdAsync).Error);
            Assert.Equal(WrongPassword, Run(new PeerBrowserFilesArg(Bob, "Private", "", "admin"), _engine.BrowserFilesAsync).Error);
            // With the right password, the listing of Private holds an entry named Private.
            PeerBrowserFilesArg secret = Run(new PeerBrowserFilesArg(Bob, "Private", "", "bob-private"), _engine.BrowserFilesAsync);
            Assert.Equal(0u, secret.Error);
            Assert.Contains("Private", secret.Files.Keys);
        }

        [Fact]
        public void Download_TwoFilesFromBob_WithProgress_IntoTheSavePath()
        {
            // This path becomes the default, and the request below passes an empty save path, so
            // the engine falls back to the default.
            string save = @"C:\dl-" + _id;
            List<PROGRESS_CONTENT> progress = new List<PROGRESS_CONTENT>();
            List<SEND_FILE_COMPLETE> completed = new List<SEND_FILE_COMPLETE>();
            // Handlers fire on engine threads, so both lists are locked on every write and read.
            _engine.OnProgress += p => { lock (progress) progress.AddRange(p.Values); };
            _engine.OnSendFileCompleted += c => { lock (completed) completed.Add(c); };
            Assert.Equal(0u, _engine.SetDefaultSavePath(save));

            PeerDownloadArg arg = Run(new PeerDownloadArg(Bob, "Public", new[] { @"Public\report.txt", @"Public\docs\readme.txt" }, "", ""), _engine.PeerDownloadAsync);
            Assert.Equal(0u, arg.Error);
            // Both files land flat in the save folder: readme.txt from Public\docs is saved as
            // save\readme.txt, without its docs folder.
            Assert.Equal(new[] { save + @"\report.txt", save + @"\readme.txt" }, arg.Sessions.Select(s => s.filePath));
            // Only completions whose index is one of this request's sessions count, because the
            // handler also sees other transfers.
            Until(() => { lock (completed) return completed.Count(c => arg.Sessions.Contains(c.index)) == 2; }, "both downloads complete");

            Assert.Equal(File.ReadAllBytes(Path.Combine(_service.Data, "peers/bob/Public/report.txt")), File.ReadAllBytes(Here(save + @"\report.txt")));
            Assert.True(File.Exists(Here(save + @"\readme.txt")));
            // The 64 KiB download must have produced a receive-side progress entry with prog "1"
            // and the finished state.
            lock (progress) Assert.Contains(progress, p => !p.isSend && p.totSize == 64 * 1024 && p.prog == "1" && p.state == FILE_TRANS_STATUS.FILE_TRANS_STATUS_FINISHED);
            Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> history;
            Assert.Equal(0u, _engine.GetAllFinished(false, out history));
            Assert.Equal(0u, history[arg.Sessions[0]][0].errCode);
            // Deleting the only history record by session and start time leaves nothing, so the
            // lookup that follows returns IndexNotExist.
            Assert.Equal(0u, _engine.DelFinishedFile(arg.Sessions[0], history[arg.Sessions[0]][0].startTime));
            COMPLETED_FILE_CONTENT[] kept;
            Assert.Equal(IndexNotExist, _engine.GetFinishedFile(arg.Sessions[0], out kept));

            // Back up into bob's private share, which takes uploads with his upload password.
            Assert.Equal(WrongPassword, _engine.Upload(Bob, save + @"\readme.txt", "", "bob-private", "Private", Syriren.Domain.V2v2.CONSTS.V2V_UPLOAD_TYPE_INCOMING));
            Assert.Equal(0u, _engine.Upload(Bob, save + @"\readme.txt", "", "bob-upload", "Private", Syriren.Domain.V2v2.CONSTS.V2V_UPLOAD_TYPE_INCOMING));
            // The upload's completion is told apart from the earlier download of the same file by
            // requiring an index outside the download's sessions.
            Until(() => { lock (completed) return completed.Any(c => c.index.filePath == save + @"\readme.txt" && !arg.Sessions.Contains(c.index)); }, "the upload completes");
            // readme.txt is 2000 bytes, which is also the docs size counted in
            // ErrorPaths_UnknownPeer_MissingFile.
            Assert.Equal(2000, new FileInfo(Path.Combine(_service.Data, "peers/bob/Private/readme.txt")).Length);
        }

        [Fact]
        public void Transfer_PausesResumesAndStops()
        {
            // Slows each server chunk to 100 ms so the transfer is still running when paused and
            // its progress can be sampled; the next constructor sets it back to 20.
            CoreService.V2vServer.ChunkDelayMs = 100;
            List<TRANS_FILE_ERROR> errors = new List<TRANS_FILE_ERROR>();
            _engine.OnTransferFileError += e => { lock (errors) errors.Add(e); };
            PeerDownloadArg arg = Run(new PeerDownloadArg(Bob, "Public", new[] { @"Public\movie.avi" }, "", @"C:\pause-" + _id), _engine.PeerDownloadAsync);
            TRANS_SESSION_INDEX index = arg.Sessions[0];
            // Reads the snapshot of all running transfers and picks this session; the dictionary
            // indexer throws if the session is no longer listed.
            Func<PROGRESS_CONTENT> now = () => { Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> all; _engine.GetAllTransfering(out all); return all[index]; };
            Until(() => now().completedSize > 0, "the transfer starts");

            Assert.Equal(0u, _engine.Pause(index));
            // The first wait lets chunks already in flight settle before the paused size is taken;
            // the second wait must leave that size unchanged.
            Thread.Sleep(250);
            ulong paused = now().completedSize;
            Thread.Sleep(300);
            Assert.Equal(paused, now().completedSize);
            Assert.Equal(FILE_TRANS_STATUS.FILE_TRANS_STATUS_PAUSED, now().state);

            Assert.Equal(0u, _engine.Resume(index));
            Until(() => now().completedSize > paused, "the transfer goes on");
            // A stop is reported through OnTransferFileError with code 0xFE00000E, and the session
            // is gone afterwards, so a second Stop returns IndexNotExist.
            Assert.Equal(0u, _engine.Stop(index, @"\\bob\Public\movie.avi"));
            Until(() => { lock (errors) return errors.Any(e => e.index.Equals(index)); }, "the stop is reported");
            lock (errors) Assert.Equal(0xFE00000Eu, errors.First(e => e.index.Equals(index)).errCode);
            Assert.Equal(IndexNotExist, _engine.Stop(index, ""));
        }

        [Fact]
        public void Task_TwoFilesToTwoPeers_RunNow_SendsThemAndKeepsHistory()
        {
            string folder = @"C:\task-" + _id;
            Directory.CreateDirectory(Here(folder));
            File.WriteAllText(Here(folder + @"\a.txt"), "first file " + _id);
            File.WriteAllText(Here(folder + @"\b.txt"), "second file " + _id);
            List<ushort> states = new List<ushort>();
            _engine.OnTaskStatusChanged += s => { lock (states) states.Add(s.status); };

            // RunOnce with no Schedule set; the test expects the task to start at once and reach
            // COMPLETED.
            TaskAttribute task = new TaskAttribute { NickName = "two to two", Enabled = true, RunOnce = true };
            // Each file goes to both bob and carol, so the task yields four send sessions: two
            // files times two peers.
            task.FilesPeers[folder + @"\a.txt"] = new TASK_FILE_PEER_ATTR(new List<uint> { Bob, Carol }, false);
            task.FilesPeers[folder + @"\b.txt"] = new TASK_FILE_PEER_ATTR(new List<uint> { Bob, Carol }, false);
            uint index;
            Assert.Equal(0u, _engine.AddTask(task, out index));
            // The status handler records every state change; both START and COMPLETED must appear
            // among them.
            Until(() => { lock (states) return states.Contains(SEND_TASK_STATUS.SEND_TASK_STATUS_COMPLETED); }, "the task completes");
            lock (states) Assert.Contains(SEND_TASK_STATUS.SEND_TASK_STATUS_START, states);

            foreach (string peer in new[] { "bob", "carol" })
                Assert.Equal("second file " + _id, File.ReadAllText(Path.Combine(_service.Data, "peers", peer, "Received", "b.txt")));
            Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> history;
            Assert.Equal(0u, _engine.GetAllFinished(true, out history));
            // Counts history keys of this task whose every record is a send without error; all
            // four sessions must qualify.
            Assert.Equal(4, history.Keys.Count(k => k.taskIndex == index && history[k].All(c => c.errCode == 0 && c.isSend)));
            Dictionary<uint, TaskAttribute> tasks;
            Assert.Equal(0u, _engine.GetTasks(out tasks));
            Assert.Equal("two to two", tasks[index].NickName);
            ushort state;
            Dictionary<TRANS_SESSION_INDEX, TRANS_SESSION_IDX_STATUS> files;
            Assert.Equal(0u, _engine.GetTaskState(index, out state, out files));
            Assert.Equal(SEND_TASK_STATUS.SEND_TASK_STATUS_COMPLETED, state);
            Assert.Equal(4, files.Count);
            Assert.Equal(0u, _engine.RemoveTask(index));
        }

        private static TaskAttribute At(DateTime time, string file)
        {
            TaskAttribute task = new TaskAttribute { NickName = "at " + time, Enabled = true, RunOnce = true };
            // Year is stored as years since 1900 and Month counts from zero, while Mday keeps the
            // day as is; a time in the first month therefore carries Month 0.
            task.Schedule = new TaskAttribute.SCHEDULE_TIME { Year = time.Year - 1900, Month = time.Month - 1, Mday = time.Day,
                Hour = (ushort)time.Hour, Minute = (ushort)time.Minute, Second = (ushort)time.Second };
            task.FilesPeers[file] = new TASK_FILE_PEER_ATTR(new List<uint> { Bob }, false);
            return task;
        }

        [Fact]
        public void Task_RunsAtItsTime_AndPauseResumeStopChangeItsState()
        {
            string file = @"C:\at-" + _id + ".txt";
            File.WriteAllText(Here(file), "due " + _id);
            uint due, later;
            // One task is due a second ago and runs at once; the other lies an hour ahead and
            // stays pending for the control calls below.
            Assert.Equal(0u, _engine.AddTask(At(DateTime.Now.AddSeconds(-1), file), out due));
            Assert.Equal(0u, _engine.AddTask(At(DateTime.Now.AddHours(1), file), out later));
            Until(() => { ushort s; Dictionary<TRANS_SESSION_INDEX, TRANS_SESSION_IDX_STATUS> f; _engine.GetTaskState(due, out s, out f); return s == SEND_TASK_STATUS.SEND_TASK_STATUS_COMPLETED; }, "the due task runs");
            Assert.Equal("due " + _id, File.ReadAllText(Path.Combine(_service.Data, "peers/bob/Received/at-" + _id + ".txt")));

            // On the pending task, pause gives PAUSED, resume returns it to PENDING, and stop ends
            // it as COMPLETED; an unknown index such as 9999 gives IndexNotExist.
            Assert.Equal(SEND_TASK_STATUS.SEND_TASK_STATUS_PAUSED, Run(new ControlTaskArg(later), _engine.PauseTask).NewState.status);
            Assert.Equal(SEND_TASK_STATUS.SEND_TASK_STATUS_PENDING, Run(new ControlTaskArg(later), _engine.ResumeTask).NewState.status);
            Assert.Equal(SEND_TASK_STATUS.SEND_TASK_STATUS_COMPLETED, Run(new ControlTaskArg(later), _engine.StopTaskAsync).NewState.status);
            Assert.Equal(IndexNotExist, Run(new ControlTaskArg(9999), _engine.PauseTask).Error);
        }

        [Fact]
        public void NetResource_MapsListsAndUnmaps_ABusyDriveAsksForForce()
        {
            // docs maps with no credentials; media needs user media with password media123, and
            // the wrong password returns 1326.
            Assert.Equal(0u, _engine.MapNetResourceToDiriver("R:", @"\\fileserver\docs", "", "", ""));
            Assert.Equal(1326u, _engine.MapNetResourceToDiriver("S:", @"\\fileserver\media", "", "media", "wrong"));
            Assert.Equal(0u, _engine.MapNetResourceToDiriver("S:", @"\\fileserver\media", "", "media", "media123"));
            SYRIREN_NETRESOURCEW[] resources;
            Assert.Equal(0u, _engine.EnumNetResource(out resources));
            Assert.Contains(resources, r => r.localName == "R:" && r.remoteName == @"\\fileserver\docs");

            // Unmapping S: without force returns 2401 and leaves it mapped; with force it is
            // removed.
            Assert.Equal(2401u, _engine.UnmapNetResource("S:", false));
            Assert.Equal(0u, _engine.UnmapNetResource("S:", true));
            // The lowercase r: still removes R:, so drive names are matched without regard to
            // case.
            Assert.Equal(0u, _engine.UnmapNetResource("r:", false));
            Assert.Equal(0u, _engine.EnumNetResource(out resources));
            Assert.DoesNotContain(resources, r => r.localName == "R:" || r.localName == "S:");
        }

        [Fact]
        public void Offer_FromAPeer_IsAcceptedIntoTheGivenFile()
        {
            List<RECV_FILE_CALLBACK> offers = new List<RECV_FILE_CALLBACK>();
            _engine.OnReceiveFile += f => { lock (offers) offers.Add(f); };
            // The service makes carol offer Public\notes.txt to alice, which reaches the engine as
            // one OnReceiveFile call.
            _service.Server.V2v.Offer("carol", @"Public\notes.txt", "alice");
            Until(() => { lock (offers) return offers.Count == 1; }, "OnReceiveFile");
            RECV_FILE_CALLBACK offer = offers[0];
            Assert.Equal(Carol, offer.peerIp);
            // Accepts into a folder that was never created; the test expects the 3000-byte file to
            // appear there.
            Assert.Equal(0u, _engine.accept(offer.peerIp, offer.peerPort, @"C:\offer-" + _id + @"\notes.txt", offer.index));
            Until(() => File.Exists(Here(@"C:\offer-" + _id + @"\notes.txt")) && new FileInfo(Here(@"C:\offer-" + _id + @"\notes.txt")).Length == 3000, "the offered file arrives");
            // Once accepted, the offer's index is used up, so refusing it afterwards returns
            // IndexNotExist.
            Assert.Equal(IndexNotExist, _engine.refuse(offer.peerIp, offer.peerPort, offer.fileName, offer.index));
        }

        [Fact]
        public void OwnShare_IsBrowsedWithPeerZero_AndGatewaySendsToAutoSendPeers()
        {
            Directory.CreateDirectory(Here(@"C:\mine-" + _id + @"\sub"));
            Assert.Equal(0u, _engine.AddVfolder("Mine" + _id, new VFOLDER_ATTRIBUTE { AllowUpload = true }, new[] { @"C:\mine-" + _id }));
            // Peer 0 browses this machine's own share; the sub folder is listed with Attr exactly
            // 0x10.
            PeerBrowserFilesArg own = Run(new PeerBrowserFilesArg(0, "Mine" + _id, "mine-" + _id, ""), _engine.BrowserFilesAsync);
            Assert.Equal(0u, own.Error);
            Assert.Equal(0x10u, own.Files["sub"].Attr);
            Assert.Equal(0u, _engine.RemoveVfolder("Mine" + _id));

            string name;
            // Starts a 6-byte gateway upload with no peers named; the engine returns the stored
            // file name, and the data reaches the service's auto-send peers, carol among them.
            Assert.Equal(0u, _engine.resetAutoSendFile(new UPLOAD_FILE_REQ { file = "gw-" + _id + ".bin", size = 6, peers = new List<uint>() }, out name));
            uint[] failed;
            // Two 3-byte chunks make up the declared 6 bytes; failed lists the peers the data did
            // not reach and must end empty.
            Assert.Equal(0u, _engine.uploadFileData(new byte[] { 1, 2, 3 }, out failed));
            Assert.Equal(0u, _engine.uploadFileData(new byte[] { 4, 5, 6 }, out failed));
            Assert.Empty(failed);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5, 6 }, File.ReadAllBytes(Path.Combine(_service.Data, "peers/carol/Received", name)));
        }

        [Fact]
        public void ErrorPaths_UnknownPeer_MissingFile()
        {
            uint stranger = IPAddress.fromString("10.9.9.9");
            Assert.Equal(UnknownPeer, Run(new PeerBrowserFilesArg(stranger, "Public", "", ""), _engine.BrowserFilesAsync).Error);
            Assert.Equal(UnknownPeer, Run(new PeerCheckPasswdArg(stranger, "", "admin", 3), _engine.PeerCheckPasswdAsync).Error);
            Assert.Equal(UnknownPeer, _engine.send(stranger, @"C:\x.txt"));

            // One missing file fails the whole download request with FileNotExisted.
            Assert.Equal(FileNotExisted, Run(new PeerDownloadArg(Bob, "Public", new[] { @"Public\gone.txt" }, "", ""), _engine.PeerDownloadAsync).Error);
            // A size query for a missing path is answered with UnknownPeer.
            Assert.Equal(UnknownPeer, Run(new PeerGetFileSizeArg(Bob, new[] { @"Public\gone" }), _engine.PeerGetFileSizeAsync).Error);
            // Sizes add up across files and folders: 65536 for report.txt plus 2000 for the docs
            // folder gives 67536.
            Assert.Equal(64 * 1024 + 2000UL, Run(new PeerGetFileSizeArg(Bob, new[] { @"Public\report.txt", @"Public\docs" }), _engine.PeerGetFileSizeAsync).ResultSize);
            ulong size;
            Assert.Equal(FileNotExisted, _engine.GetFileSize(@"C:\no-such-" + _id, out size));
        }
    }
}
