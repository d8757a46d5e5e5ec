using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Syriren.Domain.V2v2;
using Syriren.V2v.AccessPeer;

namespace Syriren.V2v.FileTask
{
    /// <summary>
    /// The task module's page, which the V2v page opens at a position: the task home (links to the others), the send
    /// tasks (SendPage), the task history (ReceivePage) and the V2v event log (CoreEngineEvent). Going to
    /// MapDriveSetting from here only reports the position; the V2v page opens its drive mapping page.
    /// </summary>
    public partial class Page : UserControl
    {
        public static Page Current { get; private set; }

        private SendPage _sendPage;
        private ReceivePage _receivePage;
        private CoreEngineEvent _logPage;
        private FileTaskPosition _position = FileTaskPosition.TaskHome;

        public event EventHandler PositionChanged;

        public Page()
        {
            InitializeComponent();
            Current = this;
        }

        public Visibility HeaderVisibility
        {
            get { return bdHeader.Visibility; }
            set { bdHeader.Visibility = value; }
        }

        public FileTaskPosition Position
        {
            get { return _position; }
        }

        internal SendPage SendPage
        {
            get
            {
                if (_sendPage == null)
                    _sendPage = new SendPage();
                return _sendPage;
            }
        }

        internal ReceivePage ReceivePage
        {
            get
            {
                if (_receivePage == null)
                    _receivePage = new ReceivePage();
                return _receivePage;
            }
        }

        /// <summary>Shows the position's page; a change of position is reported through PositionChanged.</summary>
        public void GoPosition(FileTaskPosition position)
        {
            UIElement page = null;
            switch (position)
            {
                case FileTaskPosition.TaskView:
                    page = SendPage;
                    break;
                case FileTaskPosition.TaskHistory:
                    page = ReceivePage;
                    break;
                case FileTaskPosition.V2vLog:
                    if (_logPage == null)
                        _logPage = new CoreEngineEvent();
                    page = _logPage;
                    break;
            }
            if (position != FileTaskPosition.MapDriveSetting)
            {
                foreach (UIElement child in gdContent.Children)
                    child.Visibility = Visibility.Collapsed;
                if (page == null)
                    page = spHome;
                else if (!gdContent.Children.Contains(page))
                    gdContent.Children.Add(page);
                page.Visibility = Visibility.Visible;
            }

            if (_position != position)
            {
                _position = position;
                if (PositionChanged != null)
                    PositionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>Reads the V2v events of the core service again (the first time binds the log to the engine).</summary>
        public void RefreshLog()
        {
            if (_logPage == null)
                _logPage = new CoreEngineEvent();
            if (!_logBound)
            {
                _logBound = true;
                _logPage.BindCoreEngine(SyrirenProxy.Login.GetCoreEngine() as Syriren.Domain.Coree.ICoreEngine);
            }
            else
                _logPage.DownloadEvents();
        }

        private bool _logBound;

        /// <summary>
        /// Adds the finished transfer (the engine's record of the session that started at startTime) to the history
        /// and hands back its file size and the size that was transferred; false when the engine has no such record.
        /// </summary>
        public bool AddHistory(TRANS_SESSION_INDEX index, uint startTime, out ulong size, out ulong completedSize)
        {
            size = completedSize = 0;
            COMPLETED_FILE_CONTENT[] records;
            uint err = SyrirenProxy.V2v.Engine.GetFinishedFile(index, out records);
            if (err != Code.Enm.NoError || records == null)
                return false;
            foreach (COMPLETED_FILE_CONTENT record in records)
            {
                if (record.startTime == startTime)
                {
                    size = record.totFileSize;
                    completedSize = record.completeFileSize;
                    ReceivePage.Add(new HistoryInfo(index, record));
                    return true;
                }
            }
            return false;
        }

        private void hybTaskHome_Click(object sender, RoutedEventArgs e)
        {
            GoPosition(FileTaskPosition.TaskHome);
        }

        private void hybNewTask_Click(object sender, RoutedEventArgs e)
        {
            GoPosition(FileTaskPosition.TaskView);
            SendPage.imgNewTask_MouseLeftButtonDown(sender, e);
        }

        private void hybTaskView_Click(object sender, RoutedEventArgs e)
        {
            GoPosition(FileTaskPosition.TaskView);
        }

        private void hybTaskHistory_Click(object sender, RoutedEventArgs e)
        {
            GoPosition(FileTaskPosition.TaskHistory);
        }

        private void hybV2vLog_Click(object sender, RoutedEventArgs e)
        {
            GoPosition(FileTaskPosition.V2vLog);
            RefreshLog();
        }

        private void hybMapDrive_Click(object sender, RoutedEventArgs e)
        {
            GoPosition(FileTaskPosition.MapDriveSetting);
        }
    }
}
