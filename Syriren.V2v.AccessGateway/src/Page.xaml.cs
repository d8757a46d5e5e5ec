/*
 * Drives one file from the local disk to the gateway's auto-send peers and shows how it fares.
 * After the connection opens, the callback worker starts and the peer list loads. A send first
 * starts the file at the gateway, then chains one piece upload per completed call until the stream
 * ends, then polls per-peer results every 500 ms until the gateway stops reporting the file as on
 * its way. Every asynchronous result is checked against _upload or _gatewayName, so results of a
 * replaced or cancelled send are dropped. Pause, resume and cancel act on the gateway's transfers
 * and on the piece chain together.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Syriren.Domain.V2v;
using Syriren.Domain.V2v2;
using Syriren.Net;
using Syriren.V2v.AccessGateway.Lang;

namespace Syriren.V2v.AccessGateway
{
    /// <summary>
    /// Sends a file through the access gateway to its auto-send peers: the file is uploaded to the gateway in
    /// pieces (GatewayWrapper.uploadFile), the gateway sends it on, and the page shows the upload, the sending,
    /// each peer's result, and lets the user pause, resume, cancel and send again.
    /// </summary>
    public partial class Page : UserControl
    {
        /// <summary>The bytes of one uploadFileData: a packet body holds at most 65535.</summary>
        private const int PIECE = 32 * 1024;
        /// <summary>
        /// Used when GetV2vPort returns 0.
        /// </summary>
        private const ushort DEFAULT_PORT = CONSTS.V2V_TCP_INT_PORT;

        /// <summary>
        /// Rebuilt by StartUpload with one row per peer, in _peers order.
        /// </summary>
        private readonly ObservableCollection<PeerResult> _results = new ObservableCollection<PeerResult>();
        /// <summary>
        /// Runs GatewayWrapper.recvCallbacks for the page's lifetime; its progress reports reach
        /// RecvCallbacks through ProgressChanged.
        /// </summary>
        private readonly BackgroundWorker _bwCB = new BackgroundWorker();
        /// <summary>
        /// Restarted by Query while the file is still on its way, and stopped once it is not or
        /// when a send is cancelled or restarted.
        /// </summary>
        private readonly DispatcherTimer _query = new DispatcherTimer();
        /// <summary>
        /// Starts empty, not null, so bSend's Length check works before the peers have loaded.
        /// </summary>
        private AUTO_SENDING_PEER[] _peers = new AUTO_SENDING_PEER[0];
        private FileInfo _file;
        private Stream _stream;
        /// <summary>
        /// The current send; callbacks compare their own object with it by reference to tell if
        /// they are stale.
        /// </summary>
        private UploadFileParam _upload;
        /// <summary>The file's name on the gateway, which names its transfers.</summary>
        private string _gatewayName;
        /// <summary>The user paused the upload: the next piece waits for Resume.</summary>
        private bool _paused;
        /// <summary>From the start of an upload to its last piece (or its failure).</summary>
        private bool _uploading;

        public Page()
        {
            // The worker handlers are wired before Init, because Init's success starts _bwCB.
            InitializeComponent();
            Localize();
            lbResults.ItemsSource = _results;
            _query.Interval = TimeSpan.FromMilliseconds(500);
            _query.Tick += (s, e) => Query();
            _bwCB.WorkerReportsProgress = true;
            _bwCB.DoWork += GatewayWrapper.recvCallbacks;
            _bwCB.ProgressChanged += (s, e) => RecvCallbacks();
            Init();
        }

        private void Localize()
        {
            tbFileLabel.Text = Strings.fileName;
            bSelectFile.Content = Strings.selectFile;
            cbCover.Content = Strings.coverExist;
            tbPeersLabel.Text = Strings.toWho;
            bSend.Content = Strings.confirm;
            bPause.Content = Strings.pause;
            bResume.Content = Strings.resume;
            bCancel.Content = Strings.cancel;
            bRefresh.Content = Strings.refresh;
            tbResultsLabel.Text = Strings.fileSendState;
        }

        /// <summary>Runs one GatewayWrapper call on a worker of its own and hands its result to done on the UI thread.</summary>
        private static void Run(DoWorkEventHandler work, object argument, Action<object> done)
        {
            // A new worker per call lets several gateway calls run at the same time.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += work;
            // When DoWork throws, done gets null; callers treat null as a failure.
            bw.RunWorkerCompleted += (s, e) => done(e.Error == null ? e.Result : null);
            bw.RunWorkerAsync(argument);
        }

        private static string ErrorText(uint ret)
        {
            switch (ret)
            {
                case CONSTS.V2V_ERROR_CONNECTION_BROKEN: return Strings.V2V_ERROR_CONNECTION_BROKEN;
                case CONSTS.V2V_ERROR_TCP_SERVER_DOWN: return Strings.V2V_ERROR_TCP_SERVER_DOWN;
                case CONSTS.V2V_ERROR_PEER_REFUSE: return Strings.V2V_ERROR_PEER_REFUSE;
                case CONSTS.V2V_ERROR_INVALID_PARAMETER: return Strings.V2V_ERROR_INVALID_PARAMETER;
                case CONSTS.V2V_ERROR_PASSWORD: return Strings.V2V_ERROR_PASSWORD;
                case CONSTS.V2V_ERROR_SYSTEM_ERROR: return Strings.V2V_ERROR_SYSTEM_ERROR;
                case CONSTS.V2V_ERROR_NO_PRIVILEGE: return Strings.V2V_ERROR_NO_PRIVILEGE;
                case CONSTS.V2V_ERROR_SYRIREN_NETWORK_INAVILABLE: return Strings.V2V_ERROR_SYRIREN_NETWORK_INAVILABLE;
                case CONSTS.V2V_ERROR_INIT_FILE_SEND: return Strings.V2V_ERROR_INIT_FILE_SEND;
                case CONSTS.V2V_ERROR_DB: return Strings.V2V_ERROR_DB;
                case CONSTS.V2V_ERROR_FILE_TRANSFERRING: return Strings.V2V_ERROR_FILE_TRANSFERRING;
                case CONSTS.V2V_ERROR_EMPTY_FILE: return Strings.V2V_ERROR_EMPTY_FILE;
                case CONSTS.V2V_ERROR_USER_CANCEL: return Strings.V2V_ERROR_USER_CANCEL;
                // Unknown codes become eight lowercase hex digits, e.g. 0x1234 gives "0x00001234".
                default: return Strings.systemFormat(string.Format("0x{0:x8}", ret));
            }
        }

        private void Init()
        {
            tbTip.Text = Strings.init;
            ushort port = Syriren.Data.Ajax.GetV2vPort(this);
            InitParam param = new InitParam { host = "127.0.0.1", port = port == 0 ? DEFAULT_PORT : port };
            Run(GatewayWrapper.init, param, r =>
            {
                InitParam p = r as InitParam;
                // p is null when the call threw; then there is no code to show.
                if (p == null || p.ret != 0)
                {
                    tbTip.Text = Strings.initError + (p == null ? "" : ": " + ErrorText(p.ret));
                    return;
                }
                tbTip.Text = Strings.initOk;
                // Callbacks are read only after init succeeds.
                _bwCB.RunWorkerAsync();
                GetPeers();
            });
        }

        private void GetPeers()
        {
            tbTip.Text = Strings.getPeering;
            Run(GatewayWrapper.getAutoSendPeers, null, r =>
            {
                AutoSendPeersParam p = r as AutoSendPeersParam;
                if (p == null || p.ret != 0)
                {
                    tbTip.Text = Strings.errorGetPeer + (p == null ? "" : ": " + ErrorText(p.ret));
                    return;
                }
                // A null list becomes empty, so later loops and the Length check need no null
                // test.
                _peers = p.value ?? new AUTO_SENDING_PEER[0];
                lbPeers.Items.Clear();
                foreach (AUTO_SENDING_PEER peer in _peers)
                    lbPeers.Items.Add(string.Format("{0} ({1}) {2}", peer.id, peer.desc, IPAddress.toString(peer.ip)));
                tbTip.Text = Strings.getPeerOk;
            });
        }

        private void bSelectFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog() == true)
            {
                _file = dialog.File;
                tbFile.Text = _file.Name;
                tbTip.Text = Strings.readySend;
            }
        }

        private void bSend_Click(object sender, RoutedEventArgs e)
        {
            if (_file == null) { tbTip.Text = Strings.errorSelectFile; return; }
            if (_peers.Length == 0) { tbTip.Text = Strings.errorSelectPeer; return; }
            // Sending again after the gateway named the file clears its old transfers first.
            // _gatewayName is nulled before the clear, so queries and progress for the old name
            // are ignored meanwhile; StartUpload runs whatever the clear returns.
            if (_upload != null && _gatewayName != null)
            {
                // sending again: the old transfers go first
                string old = _gatewayName;
                _gatewayName = null;
                Run(GatewayWrapper.clearTransfer, new StringParam { value = old }, r => StartUpload());
            }
            else StartUpload();
        }

        private void StartUpload()
        {
            _query.Stop();
            // Closes a stream left open by an earlier send.
            CloseFile();
            _results.Clear();
            List<uint> ips = new List<uint>();
            foreach (AUTO_SENDING_PEER peer in _peers)
            {
                ips.Add(peer.ip);
                _results.Add(new PeerResult(peer));
            }
            // With no data and nothing uploaded, the first uploadFile call starts the file. Its
            // ret starts at 0xffffffff, so a call that throws before setting it still counts as a
            // failure.
            UploadFileParam upload = new UploadFileParam();
            upload.task = new UPLOAD_FILE_REQ { file = _file.Name, size = (ulong)_file.Length, peers = ips,
                coverFlag = cbCover.IsChecked == true ? CONSTS.COVER_EXIST_FILE : (byte)0 };
            _upload = upload;
            _paused = false;
            _uploading = true;
            pbUpload.Value = 0;
            pbSend.Value = 0;
            tbSend.Text = "";
            tbUpload.Text = Strings.startUploadFormat(_file.Name);
            bSend.Content = Strings.reSend;
            Run(GatewayWrapper.uploadFile, upload, r =>
            {
                if (upload != _upload) return;
                if (upload.ret != 0)
                {
                    _uploading = false;
                    tbUpload.Text = Strings.errorUploadFormat(_file.Name, ErrorText(upload.ret));
                    return;
                }
                // The stream is opened only after the gateway accepted the file.
                _gatewayName = upload.retName;
                _stream = _file.OpenRead();
                UploadNext(upload);
            });
        }

        /// <summary>Uploads the next piece; at the end the gateway has the whole file and sends it on.</summary>
        private void UploadNext(UploadFileParam upload)
        {
            // A paused send returns here without reading, so the stream stays at the next piece;
            // bResume_Click calls in again.
            if (upload != _upload || _paused) return;
            byte[] piece = new byte[PIECE];
            // Read can return fewer bytes than asked; 0 means the end of the file.
            int n = _stream.Read(piece, 0, piece.Length);
            // A task whose coverFlag is USE_EXIST_FILE ends here without sending any data.
            if (n == 0 || upload.task.coverFlag == CONSTS.USE_EXIST_FILE)
            {
                CloseFile();
                tbUpload.Text = Strings.uploadOkFormat(_file.Name);
                pbUpload.Value = 100;
                // the gateway has the whole file for each peer it did not report as failed
                foreach (PeerResult row in _results) if (!row.Done) row.SetResult(0);
                Query();
                return;
            }
            // Trims the last short piece, e.g. a 70000-byte file goes as 32768, 32768 and 4464
            // bytes.
            Array.Resize(ref piece, n);
            upload.data = piece;
            Run(GatewayWrapper.uploadFile, upload, r =>
            {
                if (upload != _upload) return;
                // Counted once the piece's call has returned, before ret is checked.
                upload.alreadyUploadedBytes += (ulong)n;
                // Peers reported as failed are marked even when the call as a whole failed.
                MarkFailed(upload.failedIps, upload.ret);
                if (upload.ret != 0)
                {
                    CloseFile();
                    tbUpload.Text = Strings.errorUploadFormat(_file.Name, ErrorText(upload.ret));
                    return;
                }
                // An empty file shows 100. For example, 32768 of 70000 bytes gives 46.8, shown as
                // "47%".
                double percent = upload.task.size == 0 ? 100 : 100.0 * upload.alreadyUploadedBytes / upload.task.size;
                pbUpload.Value = percent;
                tbUpload.Text = Strings.uploadProgressFormat(string.Format("{0:0}%", percent));
                UploadNext(upload);
            });
        }

        private void CloseFile()
        {
            // Clearing _uploading here also stops Control from using the local file name once the
            // upload has ended.
            _uploading = false;
            if (_stream != null) _stream.Dispose();
            _stream = null;
        }

        private void MarkFailed(uint[] failedIps, uint code)
        {
            if (failedIps == null) return;
            foreach (PeerResult row in _results)
                if (Array.IndexOf(failedIps, row.Peer.ip) >= 0)
                    row.SetResult(code == 0 ? CONSTS.V2V_ERROR_PEER_REFUSE : code);
        }

        /// <summary>
        /// Pauses, resumes or cancels the file: its upload here (while it lasts) and its transfers at the gateway;
        /// a file that has no transfer there is paused or resumed by its upload alone.
        /// </summary>
        private void Control(DoWorkEventHandler call, Func<object, string> doing, string failed)
        {
            // Before the gateway has returned its name, an upload in progress is addressed by the
            // local file name.
            string name = _gatewayName ?? (_uploading ? _file.Name : null);
            if (name == null) { tbTip.Text = Strings.errorSelectFile; return; }
            // Captured now, so the result is judged by the state at the time of the call.
            bool uploading = _uploading;
            tbTip.Text = doing(name);
            Run(call, new StringParam { value = name }, r =>
            {
                StringParam p = r as StringParam;
                // Success is silent. While uploading, INDEX_NOT_EXIST is also accepted because the
                // gateway may not have a transfer yet.
                if (p != null && (p.ret == 0 || uploading && p.ret == CONSTS.V2V_ERROR_INDEX_NOT_EXIST)) return;
                tbTip.Text = failed + (p == null ? "" : ": " + ErrorText(p.ret));
            });
        }

        private void bPause_Click(object sender, RoutedEventArgs e)
        {
            // Only the piece chain checks this; a piece already in flight still completes.
            if (_uploading) _paused = true;
            Control(GatewayWrapper.pauseTransfer, Strings.pausingFormat, Strings.errorPause);
        }

        private void bResume_Click(object sender, RoutedEventArgs e)
        {
            Control(GatewayWrapper.resumeTransfer, Strings.resumingFormat, Strings.errorResume);
            if (!_paused) return;
            _paused = false;
            // If the first step is still pending, _stream is null, and that step's callback
            // continues the chain itself.
            if (_stream != null) UploadNext(_upload);
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            _query.Stop();
            // Control must run before CloseFile, because CloseFile clears _uploading, which
            // Control uses to pick the name. Setting _upload to null then makes pending piece
            // callbacks stale.
            Control(GatewayWrapper.clearTransfer, Strings.cancellingFormat, Strings.errorCancel);
            _upload = null;
            CloseFile();
        }

        private void bRefresh_Click(object sender, RoutedEventArgs e)
        {
            // Until the gateway has named the file there are no results to ask for, so peers are
            // reloaded instead.
            if (_gatewayName == null) GetPeers();
            else Query();
        }

        /// <summary>Asks for the file's results; once it is no longer on its way, tells whether all peers have it.</summary>
        private void Query()
        {
            if (_gatewayName == null) return;
            queryTransferResultParam param = new queryTransferResultParam { file = _gatewayName };
            Run(GatewayWrapper.queryTransferResult, param, r =>
            {
                // Drops the answer if the file was replaced or cleared while the query ran.
                if (param.file != _gatewayName) return;
                if (param.ret != 0) { tbTip.Text = Strings.errorQuery + ": " + ErrorText(param.ret); return; }
                int ok = 0, failed = 0;
                foreach (PeerResult row in _results)
                {
                    uint code;
                    // Peers missing from CompletedCodes keep their current state.
                    if (param.CompletedCodes != null && param.CompletedCodes.TryGetValue(row.Peer.ip, out code)) row.SetResult(code);
                    if (row.Done) { if (row.Code == 0) ok++; else failed++; }
                }
                // Starting an already running timer is harmless. The summary is written only once
                // the file is no longer on its way.
                if (param.TransferingOrCompleted) { _query.Start(); return; }
                _query.Stop();
                // For example, ok 2 and failed 1 gives unCompleted, and ok 3 and failed 0 gives
                // allComplete. With no peer done, ok is 0, so allFail.
                tbSend.Text = failed == 0 && ok > 0 ? Strings.allComplete : ok == 0 ? Strings.allFail : Strings.unCompleted;
                // Full only when every row has a result.
                if (ok + failed == _results.Count) pbSend.Value = 100;
            });
        }

        /// <summary>The engine's callbacks: the sending progress of this file, and a transfer's end.</summary>
        private void RecvCallbacks()
        {
            List<CallbackData> callbacks = new List<CallbackData>();
            // The queue is filled on the worker's thread, so it is drained under the lock and
            // handled after it is released.
            lock (GatewayWrapper.callbacksData)
                while (GatewayWrapper.callbacksData.Count > 0) callbacks.Add(GatewayWrapper.callbacksData.Dequeue());
            foreach (CallbackData cb in callbacks)
            {
                // A progress callback holds entries for several files; only the entry under this
                // file's gateway name is used.
                Dictionary<string, PROGRESS_CONTENT> byPath = cb.Data as Dictionary<string, PROGRESS_CONTENT>;
                if (byPath != null && _gatewayName != null && byPath.ContainsKey(_gatewayName))
                {
                    PROGRESS_CONTENT p = byPath[_gatewayName];
                    double value;
                    // A text such as "45%" sets the bar to 45; text that does not parse leaves it
                    // unchanged.
                    if (double.TryParse((p.prog ?? "").Replace("%", ""), out value)) pbSend.Value = value;
                    tbSend.Text = string.Format("{0}: {1}  {2}: {3}", Strings.sendProgress, p.prog, Strings.sendSpeed, p.speed);
                }
                else if (cb.Data is SEND_FILE_COMPLETE || cb.Data is TRANS_FILE_ERROR) Query();
            }
        }
    }

    /// <summary>One auto-send peer's line in the results: who, and what became of the file there.</summary>
    public class PeerResult : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public AUTO_SENDING_PEER Peer { get; private set; }
        /// <summary>
        /// False until SetResult; Code means nothing before then.
        /// </summary>
        public bool Done { get; private set; }
        public uint Code { get; private set; }

        public PeerResult(AUTO_SENDING_PEER peer) { Peer = peer; }

        public string Text
        {
            get
            {
                // For example, code 0x1234 shows the fail text followed by "0x00001234".
                string state = !Done ? Strings.sending : Code == 0 ? Strings.completed : Strings.fail + " " + string.Format("0x{0:x8}", Code);
                return string.Format("{0} ({1}) {2}: {3}", Peer.id, Peer.desc, IPAddress.toString(Peer.ip), state);
            }
        }

        /// <summary>
        /// May run more than once, and the last code wins, as when Query replaces the 0 set at the
        /// end of an upload.
        /// </summary>
        public void SetResult(uint code)
        {
            Done = true;
            Code = code;
            // Only Text is announced; Done and Code raise nothing.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Text"));
        }
    }
}
