/*
 * Builds the peer provider and the share data handler, then keeps four views (home, transfers,
 * shares, finished log) that GoPosition shows one at a time. Attach subscribes to the V2v engine's
 * events once per engine instance; until then, switching views only changes visibility. Engine
 * progress creates and updates FileTransInfo entries in _transfers, and _removed keeps dropped
 * sessions from coming back. The finished log is rebuilt from the engine on demand, and
 * _historyIndex maps each row back to the keys the engine needs to delete it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Syriren.Collections;
using Syriren.Domain.Coree;
using Syriren.Domain.V2v2;
using Syriren.FileSystem;
using Syriren.Net;

namespace Syriren.V2v.AccessPeer
{
    /// <summary>
    /// The V2v file sharing page: Home (peers and their shares), Download (the transfers), Share (this user's share
    /// folders) and Log (the finished transfers). The desktop's AccessPeer entry loads it alone; 022's V2v page hosts
    /// it and moves it between positions. It creates the peer provider, the share data handler and the transfer and
    /// history lists, and follows the V2v engine's progress.
    /// </summary>
    public partial class Page : UserControl
    {
        /// <summary>
        /// Set by each constructor, so it refers to the most recently built page; HomePage reaches
        /// the data handler through it.
        /// </summary>
        public static Page Current { get; private set; }

        internal V2vPeerProvider _peerProvider;
        internal V2vDataProvider _shareDataHandler;
        private readonly ObservableCollection<FileTransInfo> _transfers = new ObservableCollection<FileTransInfo>();
        private readonly ObservableCollection<HistoryInfo> _history = new ObservableCollection<HistoryInfo>();
        /// <summary>
        /// Rebuilt together with _history, so every displayed row can be mapped back to the session
        /// and content that DelFinishedFile needs.
        /// </summary>
        private readonly Dictionary<HistoryInfo, KeyValuePair<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT>> _historyIndex =
            new Dictionary<HistoryInfo, KeyValuePair<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT>>();
        // transfers taken off the list (stopped or cleared): later progress of theirs does not bring them back
        private readonly HashSet<TRANS_SESSION_INDEX> _removed = new HashSet<TRANS_SESSION_INDEX>();
        /// <summary>
        /// Null until Attach runs; GoPosition uses it to skip engine calls before an engine exists.
        /// </summary>
        private Self _attached;
        private AccessPeerPosition _position;

        public event EventHandler PositionChanged;

        public Page() : this(AccessPeerPosition.Home)
        {
        }

        public Page(AccessPeerPosition position)
        {
            Current = this;
            InitializeComponent();
            _peerProvider = new V2vPeerProvider();
            // The provider calls AskPeerPasswd whenever it needs a password it does not have.
            _peerProvider.GetV2vPeerPrivatePasswd = AskPeerPasswd;
            _shareDataHandler = new V2vDataProvider(_peerProvider);
            // The named controls used here exist only after InitializeComponent.
            recvStatus.ItemsSource = _transfers;
            _transfers.CollectionChanged += (s, e) =>
            {
                // Only Remove and Replace events carry OldItems; those sessions are remembered so
                // Engine_OnProgress does not add them again.
                if (e.OldItems != null)
                    foreach (FileTransInfo info in e.OldItems) _removed.Add(info.SessionIndex);
            };
            history.ItemsSource = _history;
            history.DelHistoryItem = DelHistoryItem;
            // Runs before any engine is attached, so it only sets visibility here; Attach calls
            // GoPosition again to load the data.
            GoPosition(position);
            // Attach is passed as the callback; its own check makes a repeated call for the same
            // engine harmless.
            Tools.EnsureHasV2vEngine(Attach);
        }

        public Self V2vEngine { get { return SyrirenProxy.V2v.Engine; } }

        public IPrivateAccountController AccountController { get { return SyrirenProxy.Login.AccountController; } }

        public AccessPeerPosition Position { get { return _position; } }

        public void GoPosition(AccessPeerPosition position)
        {
            _position = position;
            homePage.Visibility = position == AccessPeerPosition.Home ? Visibility.Visible : Visibility.Collapsed;
            recvStatus.Visibility = position == AccessPeerPosition.Download ? Visibility.Visible : Visibility.Collapsed;
            gdShare.Visibility = position == AccessPeerPosition.Share ? Visibility.Visible : Visibility.Collapsed;
            history.Visibility = position == AccessPeerPosition.Log ? Visibility.Visible : Visibility.Collapsed;
            if (_attached != null)
            {
                // The Share and Log lists are fetched again each time their view is shown.
                if (position == AccessPeerPosition.Share) RefreshShares();
                if (position == AccessPeerPosition.Log) RefreshHistory();
            }
            if (PositionChanged != null) PositionChanged(this, EventArgs.Empty);
        }

        private void Position_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag holds an enum name and is parsed ignoring case, so a Tag of "log"
            // selects Log.
            GoPosition((AccessPeerPosition)Enum.Parse(typeof(AccessPeerPosition), (sender as FrameworkElement).Tag as string, true));
        }

        /// <summary>
        /// Once the engine is there: follow its transfers and fill the views.
        /// </summary>
        void Attach()
        {
            Self engine = V2vEngine;
            // Returning on the same engine keeps its events from being subscribed twice; a
            // different engine instance is subscribed afresh.
            if (engine == null || engine == _attached) return;
            _attached = engine;
            engine.OnProgress += Engine_OnProgress;
            // A completed send is passed on as error 0, and transfer errors carry the engine's
            // code; both end in TransferEnded.
            engine.OnSendFileCompleted += c => TransferEnded(c.index, 0);
            engine.OnTransferFileError += c => TransferEnded(c.index, c.errCode);
            homePage.Refresh();
            GoPosition(_position);
        }

        /// <summary>
        /// The password of a peer's private (or upload) share, asked of the user.
        /// </summary>
        void AskPeerPasswd(string ip, bool privateOrUpload, Action<string> callback)
        {
            // The dialog shows the member ID when the IP matches a member, otherwise the IP
            // itself.
            Member peer = User.Current.Members[ip];
            var win = new PromptWindow(string.Format("{0} ({1})", Syriren.V2v.Resources.Strings.enterPass, peer == null ? ip : peer.ID));
            win.PromptString += (s, e) => callback(e.Value);
            win.Show();
        }

        #region transfers
        FileTransInfo FindTransfer(TRANS_SESSION_INDEX index)
        {
            return _transfers.FirstOrDefault(t => t.SessionIndex.Equals(index));
        }

        void Engine_OnProgress(Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> progress)
        {
            foreach (var item in progress)
            {
                FileTransInfo info = FindTransfer(item.Key);
                // A session that is neither listed nor removed is new: it is added as an upload or
                // download according to isSend.
                if (info == null && _removed.Contains(item.Key))
                    continue;
                if (info == null)
                {
                    info = new FileTransInfo(item.Key, item.Value.isSend ? TransferType.Upload : TransferType.Download, item.Key.filePath);
                    _transfers.Add(info);
                }
                double prog;
                // When the text does not parse, prog stays 0. For example, "0.456" gives ProgressN
                // 0.456 and Progress "45.6%".
                double.TryParse(item.Value.prog, NumberStyles.Float, CultureInfo.InvariantCulture, out prog);
                info.IsStarted = true;
                info.Size = Tools.ByteSizeToString(item.Value.totSize);
                info.ProgressN = prog;
                info.Progress = (prog * 100).ToString("F1") + "%";
                if (prog >= 1) info.IsCompleted = true;
            }
        }

        void TransferEnded(TRANS_SESSION_INDEX index, uint error)
        {
            // A session missing from the list only triggers the log refresh.
            FileTransInfo info = FindTransfer(index);
            if (info != null)
            {
                info.IsCompleted = true;
                if (error != 0)
                {
                    info.HasError = true;
                    info.Progress = HistoryInfo.StateToText(error);
                }
            }
            // An ended transfer changes the engine's finished list, so an open Log view is
            // rebuilt.
            if (_position == AccessPeerPosition.Log) RefreshHistory();
        }

        /// <summary>
        /// Downloads a file or folder of a peer's share (node) into the folder of target.
        /// </summary>
        public void HandleDownload(FileNode node, string target)
        {
            string host, vfolder, path;
            Member peer = V2vDataProvider.GetPeer(node.Info.Path);
            if (peer == null || !V2vDataProvider.GetHostTypeAndPath(node.Info.Path, out host, out vfolder, out path)) return;
            // A private share uses the cached private password, or an empty one if none is cached;
            // a public share sends an empty password.
            string passwd = _shareDataHandler.IsPrivate(node.Info.Path) ? _peerProvider.GetCachePasswd(peer.IP, true) ?? string.Empty : string.Empty;
            // Only the parent folder of target is passed, so "C:\Down\a.txt" downloads into
            // "C:\Down".
            var arg = new PeerDownloadArg(IPAddress.fromString(peer.IP), vfolder, new[] { path }, passwd, target.Substring(0, target.LastIndexOf('\\')));
            arg.Completed += (s, e) =>
            {
                Tools.NotifyFail(arg.Error);
                if (arg.Error != 0)
                {
                    MsgBox.Error(HistoryInfo.StateToText(arg.Error), "PeerDownload");
                    return;
                }
                // Progress events may already have added these sessions, so only missing ones are
                // added.
                foreach (var index in arg.Sessions)
                    if (FindTransfer(index) == null) _transfers.Add(new FileTransInfo(index, TransferType.Download, node.Info.Path));
            };
            V2vEngine.PeerDownloadAsync(arg);
        }

        /// <summary>
        /// Uploads files of this machine into a folder of a peer's share ("\\account\vfolder[\path]"), with the
        /// peer's upload password.
        /// </summary>
        public void Upload(Queue<FileNode> files, string folder, bool single, string name)
        {
            string host, vfolder, path;
            Member peer = V2vDataProvider.GetPeer(folder);
            if (peer == null || !V2vDataProvider.GetHostTypeAndPath(folder, out host, out vfolder, out path)) return;
            uint ip = IPAddress.fromString(peer.IP);
            // An empty path targets the share folder itself; vfolder "docs" with path "a\b" gives
            // "docs\a\b".
            string target = path == string.Empty ? vfolder : vfolder + "\\" + path;
            _peerProvider.GetV2vPeerPasswd(peer.IP, false, passwd =>
            {
                // Files are dequeued one at a time; the first failure stops the loop and leaves
                // the rest in the queue.
                while (files.Count > 0)
                {
                    FileNode file = files.Dequeue();
                    uint ret = V2vEngine.Upload(ip, file.Info.Path, file.Name, passwd, target, 0);
                    Tools.NotifyFail(ret);
                    if (ret != 0)
                    {
                        // On this return code, the cached upload password for the peer is dropped
                        // before the error is shown.
                        if (ret == 0xFE000006) _peerProvider.InvalidateCache(peer.IP, false);
                        MsgBox.Error(HistoryInfo.StateToText(ret), "PeerUpload");
                        return;
                    }
                }
            });
        }
        #endregion

        #region history
        void RefreshHistory()
        {
            Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> finished;
            uint ret = V2vEngine.GetAllFinished(false, out finished);
            Tools.NotifyFail(ret);
            if (ret != 0) return;
            // The lists are cleared only after a successful fetch, so a failed call keeps the
            // previous log.
            _history.Clear();
            _historyIndex.Clear();
            foreach (var item in finished)
                foreach (var content in item.Value)
                {
                    var info = new HistoryInfo(item.Key, content);
                    // Each completed file content gets its own row, so one session can show
                    // several rows.
                    _historyIndex[info] = new KeyValuePair<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT>(item.Key, content);
                    _history.Add(info);
                }
        }

        void DelHistoryItem(HistoryInfo info)
        {
            KeyValuePair<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT> entry;
            if (info == null || !_historyIndex.TryGetValue(info, out entry)) return;
            // The engine identifies the entry by its session and the content's start time.
            uint ret = V2vEngine.DelFinishedFile(entry.Key, entry.Value.startTime);
            Tools.NotifyFail(ret);
            // The row stays if the engine reports a failure.
            if (ret == 0)
            {
                _history.Remove(info);
                _historyIndex.Remove(info);
            }
        }
        #endregion

        #region shares
        /// <summary>
        /// This user's share folders (peer 0).
        /// </summary>
        void RefreshShares()
        {
            var arg = new PeerBrowserVfolderArg(0);
            arg.Completed += (s, e) =>
            {
                Tools.NotifyFail(arg.Error);
                // Each share folder shows as name, type and an upload flag, for example "docs
                // (Private, upload)".
                if (arg.Error == 0)
                    lbShares.ItemsSource = arg.Vfolders.Select(v => new AddVFolderResult
                    {
                        Name = v.Key,
                        Type = v.Value.IsPublic ? ShareType.Public : ShareType.Private,
                        AllowUpload = v.Value.AllowUpload
                    }).Select(r => string.Format("{0} ({1}{2})", r.Name, r.Type, r.AllowUpload ? ", upload" : "")).ToList();
            };
            V2vEngine.BrowserVfolderAsync(arg);
        }

        /// <summary>
        /// A new share folder (WinAddVFolder), then the files and folders it shares (WinAddShare).
        /// </summary>
        private void btnAddShare_Click(object sender, RoutedEventArgs e)
        {
            var win = new WinAddVFolder();
            win.Closed += (s, v) =>
            {
                AddVFolderResult result = win.Result;
                // Without a result, no folder is created and the share picker is not shown.
                if (result == null) return;
                var attr = new VFOLDER_ATTRIBUTE { IsPublic = result.Type == ShareType.Public, AllowUpload = result.AllowUpload };
                // An empty FirstShare creates the folder with nothing shared in it.
                uint ret = V2vEngine.AddVfolder(result.Name, attr, string.IsNullOrEmpty(result.FirstShare) ? new string[0] : new[] { result.FirstShare });
                Tools.NotifyFail(ret);
                if (ret != 0)
                {
                    MsgBox.Error(HistoryInfo.StateToText(ret), "AddVfolder");
                    return;
                }
                // Refreshed right away, so the new folder is listed even if nothing is picked
                // next.
                RefreshShares();
                var pick = new WinAddShare();
                pick.Title = Syriren.V2v.Resources.Strings.addFile;
                pick.Text = result.Name;
                pick.Closed += (s2, v2) =>
                {
                    // Every picked path is shared into the new folder; a failed share is reported
                    // through NotifyFail and the loop goes on.
                    if (pick.Dialog.Files != null)
                        foreach (FileNode file in pick.Dialog.Files)
                            Tools.NotifyFail(V2vEngine.Share(file.Info.Path, result.Name));
                    RefreshShares();
                };
                pick.Show();
            };
            win.Show();
        }
        #endregion
    }
}
