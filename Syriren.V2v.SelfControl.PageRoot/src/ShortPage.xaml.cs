using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Syriren.Domain.V2v2;
using Syriren.Net;
using Syriren.V2v.Resources;

namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// The file status view (AccessGatewayPage type 1): the transfers of this machine's V2v engine with their
    /// progress, from the callbacks (V2vCallBack), and the finished ones with each peer's result.
    /// </summary>
    public partial class ShortPage : UserControl, IV2VCBObserver
    {
        private const ushort DEFAULT_PORT = CONSTS.V2V_TCP_INT_PORT;

        private readonly ObservableCollection<TransferRow> _transfers = new ObservableCollection<TransferRow>();
        private readonly V2vCallBack _callback;
        /// <summary>
        /// True only between a successful init and the next socket close; RefreshFinished does
        /// nothing while it is false.
        /// </summary>
        private bool _ready;

        public ShortPage()
        {
            InitializeComponent();
            tbTransferring.Text = Strings.transfered;
            bRefresh.Content = Strings.refreshBt;
            tbFinished.Text = Strings.complete;
            lbTransfers.ItemsSource = _transfers;
            _callback = new V2vCallBack(this);
            ushort port = Syriren.Data.Ajax.GetV2vPort(this);
            // A port of 0 from Ajax.GetV2vPort is replaced by V2V_TCP_INT_PORT.
            Run(SelfWrapper.init, new InitParam { host = "127.0.0.1", port = port == 0 ? DEFAULT_PORT : port }, r =>
            {
                InitParam p = r as InitParam;
                // A null result means the worker threw or returned something else, and it is shown
                // as uint.MaxValue in hex. Any nonzero ret is shown the same way, and the page is
                // not marked ready.
                if (p == null || p.ret != 0) { tbTip.Text = Tools.ParseHexString(p == null ? uint.MaxValue : p.ret); return; }
                _ready = true;
                _callback.startRecv();
                RefreshFinished();
            });
        }

        private static void Run(DoWorkEventHandler work, object argument, System.Action<object> done)
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += work;
            // done always runs, on the UI thread when the worker was started there, and gets null
            // instead of a result whenever DoWork threw.
            bw.RunWorkerCompleted += (s, e) => done(e.Error == null ? e.Result : null);
            bw.RunWorkerAsync(argument);
        }

        private void RefreshFinished()
        {
            if (!_ready) return;
            Run(SelfWrapper.getAllFinished, new GetAllFinishedParam(), r =>
            {
                GetAllFinishedParam p = r as GetAllFinishedParam;
                if (p == null || p.ret != 0) { tbTip.Text = Tools.ParseHexString(p == null ? uint.MaxValue : p.ret); return; }
                // The list is rebuilt from scratch: one line for each completed file of each
                // session, with the session's path and peer address, the file's total size, and
                // either the completed text or its error code in hex.
                lbFinished.Items.Clear();
                foreach (KeyValuePair<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> f in p.value)
                    foreach (COMPLETED_FILE_CONTENT c in f.Value)
                        lbFinished.Items.Add(string.Format("{0}  {1} {2}  {3}  {4}", f.Key.filePath, Strings.peer, IPAddress.toString(f.Key.peerIp),
                            c.totFileSize, c.errCode == 0 ? Strings.complete : Tools.ParseHexString(c.errCode)));
            });
        }

        private void bRefresh_Click(object sender, RoutedEventArgs e)
        {
            RefreshFinished();
        }

        public void onSocketClose(string host)
        {
            _ready = false;
        }

        public void onTransferProgress(Dictionary<string, PROGRESS_CONTENT> progress)
        {
            if (progress == null) return;
            foreach (KeyValuePair<string, PROGRESS_CONTENT> p in progress)
            {
                TransferRow row = null;
                // Rows are matched to the callback's key by path with a linear search. An unseen
                // path gets a new row, and rows are never removed.
                foreach (TransferRow t in _transfers) if (t.Path == p.Key) row = t;
                if (row == null) _transfers.Add(row = new TransferRow(p.Key));
                row.Update(p.Value);
            }
        }

        /// <summary>
        /// Incoming offers are ignored on this page; errors and completed sends change the finished
        /// list, so both reload it.
        /// </summary>
        public void onRecvFile(RECV_FILE_CALLBACK recvFile) { }

        public void onTransferError(TRANS_FILE_ERROR transFileError) { RefreshFinished(); }

        public void onSendCompleted(SEND_FILE_COMPLETE sendCompleted) { RefreshFinished(); }
    }

    /// <summary>One transfer in the status view.</summary>
    public class TransferRow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Path { get; private set; }
        public double Progress { get; private set; }
        public string Text { get; private set; }

        public TransferRow(string path) { Path = path; Text = path; }

        public void Update(PROGRESS_CONTENT p)
        {
            double value;
            // A prog such as 45% parses to 45 once the percent sign is removed. An empty or
            // unparseable value keeps the previous Progress, while Text is rebuilt every time.
            if (double.TryParse((p.prog ?? "").Replace("%", ""), out value)) Progress = value;
            Text = string.Format("{0}  {1} {2}  {3} {4}  {5} {6}", Path, Strings.progress, p.prog, Strings.size, p.totSize, Strings.speed, p.speed);
            if (PropertyChanged == null) return;
            PropertyChanged(this, new PropertyChangedEventArgs("Progress"));
            PropertyChanged(this, new PropertyChangedEventArgs("Text"));
        }
    }
}
