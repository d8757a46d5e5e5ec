/*
 * Shows finished file transfers from the V2v engine as one flat list bound to hisTask. LoadHistory
 * rebuilds the list from the engine. Add puts a single ended transfer on top, and DelHistoryItem
 * deletes a record in the engine before it drops the row. GetState turns a transfer status code
 * into display text.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Syriren.Domain.V2v2;
using Syriren.V2v.AccessPeer;
using Syriren.V2v.Resources;

namespace Syriren.V2v.FileTask
{
    /// <summary>
    /// The history of the task transfers (files sent by tasks and received from peers' tasks), newest first, as the
    /// engine keeps it; the send task list adds each transfer that ends (Page.AddHistory).
    /// </summary>
    public partial class ReceivePage : UserControl
    {
        /// <summary>
        /// The only item source of hisTask. LoadHistory replaces its contents, while Add and
        /// DelHistoryItem change it in place, so the view follows each change.
        /// </summary>
        private readonly ObservableCollection<HistoryInfo> _history = new ObservableCollection<HistoryInfo>();

        /// <summary>The task page's history page.</summary>
        public static ReceivePage Current
        {
            get { return Page.Current.ReceivePage; }
        }

        public ReceivePage()
        {
            InitializeComponent();
            hisTask.ItemsSource = _history;
            // hisTask calls this back when a row asks to be deleted.
            hisTask.DelHistoryItem = DelHistoryItem;
            LoadHistory();
        }

        private Self V2vEngine
        {
            get { return SyrirenProxy.V2v.Engine; }
        }

        /// <summary>Reads the history and the send tasks again.</summary>
        public void Refresh()
        {
            LoadHistory();
            Page.Current.SendPage.RefreshAllTasks();
        }

        private void LoadHistory()
        {
            Dictionary<TRANS_SESSION_INDEX, COMPLETED_FILE_CONTENT[]> finished;
            uint err = V2vEngine.GetAllFinished(true, out finished);
            Tools.NotifyFail(err);
            // On an engine error the old rows stay, because the clear comes only after this check.
            if (err != Code.Enm.NoError)
                return;
            _history.Clear();
            if (finished == null)
                return;
            // Each session's records are flattened into one list, and a session with a null array
            // is skipped. Example: session A with start times 10 and 30 and session B with 20
            // gives 30, 20, 10.
            var records = from f in finished where f.Value != null from r in f.Value orderby r.startTime descending select new HistoryInfo(f.Key, r);
            foreach (HistoryInfo info in records)
                _history.Add(info);
        }

        /// <summary>A transfer that just ended goes on top, once.</summary>
        internal void Add(HistoryInfo info)
        {
            // A record is matched by its session index plus its start time, so a second report of
            // the same transfer is ignored.
            if (!_history.Any(h => h.GetInternalIndex().Equals(info.GetInternalIndex()) && h.GetInternalContent().startTime == info.GetInternalContent().startTime))
                _history.Insert(0, info);
        }

        private void DelHistoryItem(HistoryInfo info)
        {
            uint err = V2vEngine.DelFinishedFile(info.GetInternalIndex(), info.GetInternalContent().startTime);
            Tools.NotifyFail(err);
            // The row goes only after the engine confirms the delete, so the list and the engine
            // agree.
            if (err == Code.Enm.NoError)
                _history.Remove(info);
        }

        private void btRefresh_Click(object sender, RoutedEventArgs e)
        {
            Refresh();
        }

        /// <summary>The text of a file transfer's state (FILE_TRANS_STATUS).</summary>
        public static string GetState(ushort state)
        {
            switch (state)
            {
                case FILE_TRANS_STATUS.FILE_TRANS_STATUS_INIT:
                    return Strings.init;
                case FILE_TRANS_STATUS.FILE_TRANS_STATUS_TRASFERRING:
                // A resend attempt is shown as sending.
                case FILE_TRANS_STATUS.FILE_TRANS_STATUS_TRY_RESEND:
                    return Strings.sending;
                case FILE_TRANS_STATUS.FILE_TRANS_STATUS_FINISHED:
                    return Strings.complete;
                case FILE_TRANS_STATUS.FILE_TRANS_STATUS_PAUSED:
                    return Strings.paused;
                default:
                    return Strings.unknown;
            }
        }
    }
}
