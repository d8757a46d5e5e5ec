/*
 * A task list for outgoing file transfers: each row is a send task, its row details list the
 * task's files, and each file lists its receiving peers with their progress, speed and status.
 * Engine callbacks for progress, status changes, completed files and transfer errors find the
 * matching file item, update its peer entries and then roll the figures up into file-level and
 * task-level speed and progress through CalcTaskSpeedAndProgress. Init runs once, on the first
 * Loaded event. It subscribes to the engine events, loads every task through RefreshAllTasks, and
 * then feeds a snapshot of the transfers already running into the progress handler. Toolbar
 * buttons are enabled according to the selected task's InternalScheduleStatus. Pause, resume and
 * stop send asynchronous commands and pass the state they return back through the status-change
 * handler. HeaderDic records which rows are expanded so that row-header arrows and collapse-all
 * stay in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Syriren.StringWrapper;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Syriren.Controls;
using Syriren.Domain;
using Syriren.Domain.V2v2;
using Syriren.Log;
using Syriren.Net;
using Syriren.V2v.AccessPeer;
using Syriren.V2v.Resources;

namespace Syriren.V2v.FileTask {
    public partial class SendPage : UserControl {
        /// <summary>
        /// Reads SyrirenProxy.V2v.Engine on every access, so every call and event subscription in
        /// this page goes to whatever engine the proxy currently holds.
        /// </summary>
        public Syriren.Domain.V2v2.Self V2vEngine {
            get { return SyrirenProxy.V2v.Engine; }
        }

        public event EventHandler<RowClickEventArgs> TaskListRowClick;
        /// <summary>
        /// Holds the last dictionary returned by GetTasks, keyed by task index. RefreshAllTasks
        /// replaces it, and it can be null when the engine returns no tasks.
        /// </summary>
        Dictionary<uint, TaskAttribute> _rawTasks;
        internal Dictionary<uint, TaskAttribute> RawTasks {
            get { return _rawTasks; }
        }

        /// <summary>
        /// Bound as ItemsSource of dgTaskList, so adding or removing a Task here shows up in the
        /// grid straight away.
        /// </summary>
        private ObservableCollection<Task> Tasks { get; set; }

        /// <summary>
        /// Maps an outer-grid row to whether its details are expanded. Only ChangeRowHeader and
        /// CollapseAllRowDetails write it, and rows appear here only after they have been expanded
        /// or collapsed once.
        /// </summary>
        private Dictionary<DataGridRow, bool> _headerDic;
        private Dictionary<DataGridRow, bool> HeaderDic {
            get {
                if (_headerDic == null)
                    _headerDic = new Dictionary<DataGridRow, bool>();
                return _headerDic;

            }
        }

        /// <summary>
        /// Captured in the constructor. The engine handlers queue their updates to the bound
        /// objects onto it with BeginInvoke.
        /// </summary>
        Dispatcher _dispathcer;

        public SendPage() {
            InitializeComponent();
            // Runs before the design-time check, so the toolbar labels are also set in the
            // designer.
            LocalizeToolBoxButtons();

            // In a design tool the page stops here: no engine events, no task collection and no
            // Loaded hook.
            if (DesignerProperties.IsInDesignTool)
                return;

            this._dispathcer = this.Dispatcher;

            this.TaskListRowClick += new EventHandler<RowClickEventArgs>(Page_TaskListRowClick);

            Tasks = new ObservableCollection<Task>();
            this.dgTaskList.ItemsSource = this.Tasks;

            // Engine wiring is deferred to Loaded. The _loaded flag in Init turns any later Loaded
            // event into a no-op.
            this.Loaded += (e, m) => {
                this.Init();
            };
        }

        bool _loaded = false;
        /// <summary>
        /// Subscribes the four engine events before loading tasks so that updates arriving during
        /// the load are not lost. The snapshot from GetAllTransfering is then routed through the
        /// same progress handler, which queues its work onto the dispatcher, so it is applied to
        /// the freshly built task list.
        /// </summary>
        private void Init() {
            if (!_loaded) {
                _loaded = true;
                V2vEngine.OnProgress += new Action<Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT>>(_v2vEngine_OnProgress);
                V2vEngine.OnTaskStatusChanged += new Action<SEND_TASK_STATUS_CHG>(V2vEngine_OnTaskStatusChanged);
                V2vEngine.OnSendFileCompleted += new Action<SEND_FILE_COMPLETE>(V2vEngine_OnSendFileCompleted);
                V2vEngine.OnTransferFileError += new Action<TRANS_FILE_ERROR>(V2vEngine_OnTransferFileError);

                RefreshAllTasks();


                Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> progress;
                uint err = V2vEngine.GetAllTransfering(out progress);
                Tools.NotifyFail(err);
                // The snapshot is applied only on success. On failure the tasks keep the state set
                // by UpdateTaskScheduleStatus during RefreshAllTasks.
                if (err == Code.Enm.NoError) {
                    this._v2vEngine_OnProgress(progress);
                }
                MouseWheelHelper.AddClient(dgTaskList);
            }
        }

        void LocalizeToolBoxButtons() {
            SetToolButtonData("btNewTask", Strings.newTask, Strings.newTaskTip);
            SetToolButtonData("btEditTask", Strings.editTask, Strings.editTaskTip);
            SetToolButtonData("btPauseTask", Strings.pauseButton, Strings.pauseTaskTip);
            SetToolButtonData("btResumeTask", Strings.resumeButton, Strings.resumeTaskTip);
            SetToolButtonData("btStopTask", Strings.stopButton, Strings.stopTaskTip);
            SetToolButtonData("btDelTask", Strings.delete, Strings.delTaskTip);
            SetToolButtonData("btRefresh", Strings.refreshBt, Strings.refreshTaskRecv);
            SetToolButtonData("btConfig", Strings.settingButton, Strings.configTask);
        }

        /// <summary>
        /// Looks up a ToolButtonData resource by key and sets its label and tooltip. A missing or
        /// wrongly typed resource trips the assert in debug builds and is otherwise skipped.
        /// </summary>
        void SetToolButtonData(string Key, string Text, string Note) {
            var data = this.Resources[Key] as ToolButtonData;
            Debug.Assert(data != null);
            if (data != null) {
                data.Text = Text;
                data.Note = Note;
            }
        }

        /// <summary>
        /// Handles an error for one file-to-peer session. The file item and its matching peer are
        /// updated on the dispatcher. The owning task's totals are recomputed straight away.
        /// </summary>
        void V2vEngine_OnTransferFileError(TRANS_FILE_ERROR obj) {
            // Only errors with sndOrRcv set and a non-zero task index are handled here. Task index
            // 0 is skipped in the other engine handlers as well.
            if (obj.sndOrRcv && obj.index.taskIndex != 0) {
                ulong size, completedSize;
                bool gotSize = false;
                TaskItem item = GetTaskItem(obj.index.taskIndex, obj.index.filePath);
                if (item != null) {
                    this._dispathcer.BeginInvoke(() => {
                        item.Status = HistoryInfo.StateToText(obj.errCode);
                        // AddHistory reports through its return value whether it produced final
                        // sizes. Only then are the item size and the peer's completed size
                        // replaced, and the item speed cleared.
                        if (Page.Current.AddHistory(obj.index, obj.StartTime, out size, out completedSize)) {
                            gotSize = true;
                            item.Size = new SizeString(Tools.ByteSizeToString(size));
                            item.Speed = SizeString.Empty;
                        }

                        foreach (FilePeerInfo fi in item.Peers) {
                            // Peers are matched by comparing the IP text with the session's peer
                            // address turned into a string. Only the first matching peer is
                            // updated.
                            if (fi.Peer.IP == IPAddress.toString(obj.index.peerIp)) {
                                fi.Status = HistoryInfo.StateToText(obj.errCode);
                                fi.Speed = SizeString.Empty;
                                if (gotSize)
                                    fi.CompletedSize = new SizeString(Tools.ByteSizeToString(completedSize));
                                break;
                            }
                        }
                    });
                } // if

                // The task-level recomputation runs outside the dispatched block, so it does not
                // wait for the queued item update above.
                Task task = GetTask(obj.index.taskIndex);
                if (task != null) {
                    CalcTaskSpeedAndProgress(task);

                    // When no file item is left short of ProgressString.Finished, the task is
                    // shown as finished with an empty speed.
                    int pendings = task.FileItems.Where(item1 => item1.Progress != ProgressString.Finished).Count();
                    if (pendings == 0) {
                        task.Speed = SizeString.Empty;

                        task.Progress = ProgressString.Finished;
                    }
                }
            }
        }

        /// <summary>
        /// Marks one file as finished for one peer. The whole update, including the file-level and
        /// task-level roll-up, runs on the dispatcher. Events with task index 0 are ignored.
        /// </summary>
        void V2vEngine_OnSendFileCompleted(SEND_FILE_COMPLETE obj) {
            if (obj.index.taskIndex != 0) {
                this._dispathcer.BeginInvoke(() => {
                    ulong size, completedSize;
                    bool got = false;
                    TaskItem item = GetTaskItem(obj.index.taskIndex, obj.index.filePath);
                    if (item != null) {
                        // If AddHistory yields sizes, they replace the item size and, below, the
                        // peer's completed size. Otherwise the peer's completed size is set to the
                        // item's current size.
                        if (Page.Current.AddHistory(obj.index, obj.StartTime, out size, out completedSize)) {
                            got = true;
                            item.Size = new SizeString(Tools.ByteSizeToString(size));
                        }


                        foreach (FilePeerInfo fi in item.Peers) {
                            if (obj.index.peerIp == IPAddress.fromString(fi.Peer.IP)) {
                                fi.CompletedSize = item.Size;
                                fi.Progress = ProgressString.Finished;
                                fi.Speed = SizeString.Empty;
                                fi.Status = Strings.complete;
                                if (got)
                                    fi.CompletedSize = new SizeString(Tools.ByteSizeToString(completedSize));
                                break;
                            }
                        }

                        // The item's progress becomes the plain mean of its peers' progress
                        // values. For example, peers at 1 and 0.5 give 0.75. Peers with no
                        // Progress yet are left out of both the sum and the count.
                        double[] progs = item.Peers.Where(info => info.Progress != null).Select(info => info.Progress.NumberValue).ToArray();
                        double totalProg;
                        if (progs.Length > 0) {
                            totalProg = progs.Sum() / progs.Length;
                            item.Progress = new ProgressString(totalProg);
                        }


                        // The file item is marked complete only when every peer has reached
                        // Finished.
                        int doings = item.Peers.Where(info => info.Progress != ProgressString.Finished).Count();
                        if (doings == 0) {
                            item.Speed = SizeString.Empty;
                            item.Status = Strings.complete;
                        }

                        // The same roll-up as in the error handler: recompute the task totals,
                        // then mark the task finished once all of its file items are finished.
                        Task task = GetTask(obj.index.taskIndex);
                        if (task != null) {
                            CalcTaskSpeedAndProgress(task);

                            int pendings = task.FileItems.Where(item1 => item1.Progress != ProgressString.Finished).Count();
                            if (pendings == 0) {
                                task.Speed = SizeString.Empty;
                                task.Progress = ProgressString.Finished;
                            }
                        }
                    } // if item != null
                });
            }
        }



        /// <summary>
        /// Applies a new schedule state to the task with the same index and refreshes the toolbar.
        /// The pause, resume and stop handlers also call it with the state their commands return.
        /// </summary>
        void V2vEngine_OnTaskStatusChanged(SEND_TASK_STATUS_CHG obj) {
            this._dispathcer.BeginInvoke(() => {

                // At most one task is expected per index. If none is found, the indices currently
                // shown are logged instead, which helps match stale callbacks.
                Task[] ts = Tasks.Where(t => t.Index == obj.index).ToArray();
                Debug.Assert(ts.Length <= 1);
                if (ts.Length == 1) {
                    ts[0].ScheduleStatus = TaskStateToString(obj.status);
                    ts[0].InternalScheduleStatus = obj.status;
                    UpdateOuterGridButtonState();
                } else {
                    string uiTasks = string.Empty;
                    foreach (Task t in Tasks) {
                        uiTasks += t.Index.ToString() + " ";
                    }
                    LogHelper.Log(string.Format("Bad TaskStatusChanged Callback, Index: {0} UIIndexs: {1}", obj.index, uiTasks), LogType.Debug);
                }
            });
        }

        void UpdateTaskBySataus(ushort state) {
            switch (state) {
                //Working or Prioritizing
                case V2vTaskState.working:
                case V2vTaskState.prioritizing:
                    break;
                //Pauseed
                case V2vTaskState.paused:
                    break;
                //Preempted
                case V2vTaskState.prempted:
                    break;
                //Idle
                case V2vTaskState.idle:
                    break;
                // NotExistsOrDone:
                case V2vTaskState.nonExistsOrDone:
                    break;
            }
        }

        void CleanTask(Task task) {
            foreach (TaskItem item in task.FileItems) {
            }
        }


        /// <summary>
        /// Applies a batch of progress entries. Entries with task index 0 and entries that are not
        /// sends (isSend false) are skipped. After the batch, every task's totals are recomputed,
        /// not only the tasks that were touched.
        /// </summary>
        void _v2vEngine_OnProgress(Dictionary<TRANS_SESSION_INDEX, PROGRESS_CONTENT> obj) {
            this._dispathcer.BeginInvoke(() => {
                foreach (KeyValuePair<TRANS_SESSION_INDEX, PROGRESS_CONTENT> progress in obj) {
                    TRANS_SESSION_INDEX index = progress.Key;
                    PROGRESS_CONTENT val = progress.Value;

                    uint taskIndex = index.taskIndex;
                    if (taskIndex == 0 || !val.isSend)
                        continue;

                    TaskItem item = GetTaskItem(taskIndex, index.filePath);
                    if (item != null) {
                        UpdateTaskItem(item, progress);
                    }
                }

                foreach (Task t in Tasks) {
                    CalcTaskSpeedAndProgress(t);
                }
            });
        }

        /// <summary>
        /// Rolls file items up into the task. Speed is the sum of the item speeds, and progress is
        /// weighted by size. Example: a 100-byte item at 0.5 and a 300-byte item at 1 give (50 +
        /// 300) / 400 = 0.875, on the same scale as Progress.NumberValue.
        /// </summary>
        void CalcTaskSpeedAndProgress(Task task) {
            double taskSpeed = 0;
            double taskTotalSize = 0;
            double taskSentSize = 0;
            foreach (TaskItem item in task.FileItems) {
                taskSpeed += item.Speed.Bytes;
                taskTotalSize += item.Size.Bytes;
                taskSentSize += item.Size.Bytes * item.Progress.NumberValue;
            }
            if (taskTotalSize > double.MinValue) {
                task.Speed = new SizeString(Tools.ByteSizeToString((UInt64)taskSpeed) + "/s");
                // A summed speed of zero is shown as an empty speed rather than a zero rate.
                if (task.Speed.Bytes == 0) {
                    task.Speed = SizeString.Empty;
                }
                // With no total size or nothing sent, progress is shown as empty rather than 0.
                if (taskTotalSize != 0 && taskSentSize != 0) {
                    taskSentSize /= taskTotalSize;
                    task.Progress = new ProgressString(taskSentSize);
                } else {
                    task.Progress = ProgressString.Empty;
                }
            }
        }

        /// <summary>
        /// Linear search over the displayed tasks. Returns the first task with the index, or null.
        /// </summary>
        Task GetTask(uint taskIndex) {
            foreach (Task t in Tasks) {
                if (t.Index == taskIndex)
                    return t;
            }
            return null;
        }

        /// <summary>
        /// Finds the file item by task index and exact path match. Returns null when the task is
        /// absent or lists no such path.
        /// </summary>
        TaskItem GetTaskItem(uint taskIndex, string file) {
            foreach (Task t in Tasks) {
                if (t.Index == taskIndex) {
                    foreach (TaskItem i in t.FileItems) {
                        if (i.FilePath == file) {
                            return i;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Applies an engine status snapshot for one file-to-peer session. UpdateTaskScheduleStatus
        /// uses it during a refresh.
        /// </summary>
        void UpdateTaskItem(TaskItem item, KeyValuePair<TRANS_SESSION_INDEX, TRANS_SESSION_IDX_STATUS> fileStatus) {
            TRANS_SESSION_INDEX index = fileStatus.Key;
            TRANS_SESSION_IDX_STATUS s = fileStatus.Value;

            item.Size = new SizeString(Tools.ByteSizeToString(s.totalSize));

            double speedRate = 0;

            string speed = Tools.ByteSizeToString((UInt64)speedRate) + "/s";

            double progRate;
            // A zero-byte file counts as fully done, so it is shown as 100.0%. Otherwise the
            // progress is completed/total, for example 250 of 1000 bytes gives 25.0%.
            if (s.totalSize == 0)
                progRate = 1;
            else
                progRate = (double)s.completedSize / (double)s.totalSize;

            progRate = progRate * 100;
            bool completed = progRate >= 100;
            string progress = progRate.ToString("F1") + "%";

            double speedAcc = 0;
            // The item speed is the mean over peers whose speed is above 0.0001 bytes per second.
            // Example: peers at 200, 0 and 100 give 300 / 2 = 150. The item is expected to have at
            // least one peer.
            int effective = item.Peers.Count;
            Debug.Assert(effective > 0);
            foreach (FilePeerInfo info in item.Peers) {
                if (IPAddress.fromString(info.Peer.IP) == index.peerIp) {
                    info.CompletedSize = new SizeString(Tools.ByteSizeToString(s.completedSize));
                    info.Speed = new SizeString(speed);
                    info.Progress = new ProgressString(progress);
                    info.Status = ReceivePage.GetState(s.transStatus);
                }
                if (info.Speed.Bytes > 0.0001) {
                    speedAcc += info.Speed.Bytes;
                } else {
                    effective--;
                }

                if (s.transStatus == FILE_TRANS_STATUS.FILE_TRANS_STATUS_PAUSED) {
                    info.Speed = SizeString.Empty;
                }
            }
            double avgSpeed = effective > 0 ? speedAcc / effective : 0;
            string titleSpeed = Tools.ByteSizeToString((UInt64)avgSpeed) + "/s";
            item.Speed = new SizeString(titleSpeed);

            double[] progs = item.Peers.Where(info => info.Progress != null).Select(info => info.Progress.NumberValue).ToArray();
            if (progs.Length > 0) {
                double totalProg = progs.Sum() / progs.Length;
                item.Progress = new ProgressString(totalProg);
            }
        }

        /// <summary>
        /// Applies one live progress entry to the matching peer and then recomputes the item's
        /// average speed and mean progress, in the same way as the status-snapshot overload.
        /// </summary>
        void UpdateTaskItem(TaskItem item, KeyValuePair<TRANS_SESSION_INDEX, PROGRESS_CONTENT> progress) {
            TRANS_SESSION_INDEX index = progress.Key;
            PROGRESS_CONTENT prog = progress.Value;

            item.Size = new SizeString(Tools.ByteSizeToString(prog.totSize));

            double speedRate;
            // Speed and progress arrive as text. If parsing fails, the value is logged and
            // TryParse leaves it at 0, so the peer shows 0/s or 0.0%.
            if (!double.TryParse(prog.speed, out speedRate)) {
                LogHelper.Log(string.Format("bad speed value: {0}", prog.speed), LogType.Error);
            }

            string speed = Tools.ByteSizeToString((UInt64)speedRate) + "/s";

            double progRate;
            if (!double.TryParse(prog.prog, out progRate)) {
                LogHelper.Log(string.Format("bad speed value: {0}", prog.prog), LogType.Error);
            }

            // The parsed progress is a fraction: "0.425" becomes 42.5 and is shown as "42.5%".
            progRate = progRate * 100;
            bool completed = progRate >= 100;
            string progress1 = progRate.ToString("F1") + "%";

            double speedAcc = 0;
            // The matching peer's speed is replaced before the loop counts it, so the average
            // already includes this entry. Peers at or near zero speed are left out of the
            // divisor.
            int effective = item.Peers.Count;
            Debug.Assert(effective > 0);
            foreach (FilePeerInfo info in item.Peers) {
                if (IPAddress.fromString(info.Peer.IP) == index.peerIp) {
                    info.CompletedSize = new SizeString(Tools.ByteSizeToString(prog.completedSize));
                    info.Speed = new SizeString(speed);
                    info.Progress = new ProgressString(progress1);
                    info.Status = ReceivePage.GetState(prog.state);
                }
                if (info.Speed.Bytes > 0.0001) {
                    speedAcc += info.Speed.Bytes;
                } else {
                    effective--;
                }

                // As with the paused status above, the speed is cleared only after it has been counted into
                // this round's average.
                if (prog.state == FILE_TRANS_STATUS.FILE_TRANS_STATUS_PAUSED) {
                    info.Speed = SizeString.Empty;
                }
            }
            double avgSpeed = effective > 0 ? speedAcc / effective : 0;
            string titleSpeed = Tools.ByteSizeToString((UInt64)avgSpeed) + "/s";
            item.Speed = new SizeString(titleSpeed);

            // Peers whose Progress is null are left out, so the item progress is the mean over the
            // peers that have reported.
            double[] progs = item.Peers.Where(info => info.Progress != null).Select(info => info.Progress.NumberValue).ToArray();
            if (progs.Length > 0) {
                double totalProg = progs.Sum() / progs.Length;
                item.Progress = new ProgressString(totalProg);
            }
        }

        /// <summary>
        /// Appends a task to the bound collection. It does not query the engine for its schedule
        /// state.
        /// </summary>
        internal void AddTask(Task task) {
            Tasks.Add(task);
        }

        /// <summary>
        /// If the row bound to this task is expanded, collapses its details and resets its header
        /// arrow. Rows never expanded are not in HeaderDic and are left as they are.
        /// </summary>
        internal void RefreshTaskDisplay(Task task) {
            foreach (DataGridRow row in HeaderDic.Keys) {
                if (row.DataContext == task) {
                    if (HeaderDic[row]) {
                        row.DetailsVisibility = System.Windows.Visibility.Collapsed;
                        ChangeRowHeader(row, false);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole list from the engine. On an error the current list is kept unchanged.
        /// On success the list is cleared and all expanded rows are collapsed before the new tasks
        /// are added.
        /// </summary>
        internal void RefreshAllTasks() {
            uint err = V2vEngine.GetTasks(out this._rawTasks);
            if (err != Code.Enm.NoError) {
                Tools.NotifyFail(err);
                return;
            }
            this.Tasks.Clear();
            this.CollapseAllRowDetails();
            if (this._rawTasks == null)
                return;

            // Each TaskAttribute is wrapped with its key as the task index. Its enabled text is
            // set, and its schedule state and per-file figures are then queried from the engine
            // one task at a time.
            foreach (KeyValuePair<uint, TaskAttribute> m in this._rawTasks) {
                Task ft = new Task(m.Value, m.Key);
                this.Tasks.Add(ft);
                ft.Status = ft.Enabled ? Strings.enable : Strings.disable;

                UpdateTaskScheduleStatus(ft);
            }
        }

        /// <summary>
        /// Queries the engine for one task's schedule state and per-session status. The state is
        /// stored as display text and as the raw value that the toolbar logic reads.
        /// </summary>
        internal void UpdateTaskScheduleStatus(Task task) {
            ushort state;
            Dictionary<TRANS_SESSION_INDEX, TRANS_SESSION_IDX_STATUS> item;
            uint err = V2vEngine.GetTaskState(task.Index, out state, out item);
            Tools.NotifyFail(err);
            if (err != Code.Enm.NoError)
                return;

            task.ScheduleStatus = TaskStateToString(state);
            task.InternalScheduleStatus = state;

            if (item == null)
                return;

            // Each session is applied to the first file item with the same path. Sessions whose
            // path matches no item are ignored.
            foreach (KeyValuePair<TRANS_SESSION_INDEX, TRANS_SESSION_IDX_STATUS> m in item) {
                foreach (TaskItem i in task.FileItems) {
                    if (i.FilePath == m.Key.filePath) {
                        this.UpdateTaskItem(i, m);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Maps a schedule state to its localized text. Preempted and any unlisted value give an
        /// empty string.
        /// </summary>
        string TaskStateToString(ushort state) {
            string state2 = string.Empty;
            switch (state) {
                case V2vTaskState.working:
                    state2 = Strings.sending;
                    break;
                case V2vTaskState.paused:
                    state2 = Strings.paused;
                    break;
                case V2vTaskState.idle:
                    state2 = Strings.taskStateP;
                    break;
                case V2vTaskState.prioritizing:
                    state2 = Strings.normal;
                    break;
                case V2vTaskState.nonExistsOrDone:
                    state2 = Strings.taskDone;
                    break;
                case V2vTaskState.prempted:
                    break;
            }
            return state2;
        }

        #region event

        void Page_TaskListRowClick(object sender, RowClickEventArgs e) {
            // Toggles the details unless exactly Shift or exactly Control is held, so that those
            // modifiers are left to multi-selection.
            if (Keyboard.Modifiers != ModifierKeys.Shift && Keyboard.Modifiers != ModifierKeys.Control) {
                ToogleOuterGridRowDetailsVisibility(e.Row);
            }
        }

        /// <summary>
        /// Flips the row's details between visible and collapsed, and rotates the header arrow
        /// through ChangeRowHeader so HeaderDic records the new state.
        /// </summary>
        void ToogleOuterGridRowDetailsVisibility(DataGridRow row) {
            if (row.DetailsVisibility == Visibility.Collapsed) {
                row.DetailsVisibility = Visibility.Visible;
                DataGridDetailsPresenter presenter = MyVisualTreeHelper.GetFirstElementByType(row, typeof(DataGridDetailsPresenter)) as DataGridDetailsPresenter;
                ChangeRowHeader(row, true);
            } else {
                row.DetailsVisibility = Visibility.Collapsed;
                ChangeRowHeader(row, false);
            }
        }

        void CollapseAllRowDetails() {
            // Iterates a copy of the keys because ChangeRowHeader writes HeaderDic[row] for each
            // row. Writing through the indexer while enumerating the live key collection would
            // invalidate the enumeration.
            foreach (DataGridRow row in HeaderDic.Keys.ToList()) {
                if (HeaderDic[row] == true) {
                    HeaderDic[row] = false;
                    row.DetailsVisibility = Visibility.Collapsed;
                    ChangeRowHeader(row, false);
                }
            }
        }

        /// <summary>
        /// Rotates the last Path inside the row header to 90 degrees when expanded or 0 when
        /// collapsed, and records the state. The header is expected to contain such a Path with a
        /// RotateTransform.
        /// </summary>
        void ChangeRowHeader(DataGridRow row, bool isExpanded) {
            DataGridRowHeader header = MyVisualTreeHelper.GetFirstElementByType(row, typeof(DataGridRowHeader)) as DataGridRowHeader;
            List<Path> paths = MyVisualTreeHelper.GetElementsByType<Path>(header, true);
            if (isExpanded) {
                (paths[paths.Count - 1].RenderTransform as RotateTransform).Angle = 90;
                HeaderDic[row] = true;
            } else {
                (paths[paths.Count - 1].RenderTransform as RotateTransform).Angle = 0;
                HeaderDic[row] = false;
            }
        }

        //For Outer DataGrid Toobox buttonsState
        private void dgTaskList_Loaded(object sender, RoutedEventArgs e) {
            UpdateOuterGridButtonState();
        }

        private void dgTaskList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            UpdateOuterGridButtonState();
        }

        //For Inner DataGrid 
        private void InnerDataGrid_Loaded(object sender, RoutedEventArgs e) {

        }

        private void InnerDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Only a selection that removed nothing is cleared, so inner rows never stay selected.
            // Clearing it raises a second change that removes an item and so does not repeat.
            if (e.RemovedItems.Count == 0) {
                (sender as DataGrid).SelectedItem = null;
            }
        }

        /// <summary>
        /// Edit is enabled only for exactly one selected task. With one task, pause, resume, stop
        /// and delete follow its schedule state. With several, all four are enabled and each click
        /// handler filters by state per task.
        /// </summary>
        void UpdateOuterGridButtonState() {
            ChangedToolboxButtonState(imgEditTask, dgTaskList.SelectedItems.Count == 1);

            bool anySelected = dgTaskList.SelectedItems.Count > 0;

            if (anySelected) {
                if (dgTaskList.SelectedItems.Count == 1) {
                    Task task = dgTaskList.SelectedItem as Task;
                    if (task != null) {
                        if (task.InternalScheduleStatus == V2vTaskState.paused) {
                            ChangedToolboxButtonState(imgPause, false);
                            ChangedToolboxButtonState(imgResume, true);
                            ChangedToolboxButtonState(imageStop, true);
                            ChangedToolboxButtonState(imageDel, false);
                        } else if (task.InternalScheduleStatus == V2vTaskState.working ||
                                   task.InternalScheduleStatus == V2vTaskState.idle) {
                            ChangedToolboxButtonState(imgPause, true);
                            ChangedToolboxButtonState(imgResume, false);
                            ChangedToolboxButtonState(imageStop, true);
                            ChangedToolboxButtonState(imageDel, false);
                        } else if (task.InternalScheduleStatus == V2vTaskState.prioritizing ||
                                   task.InternalScheduleStatus == V2vTaskState.nonExistsOrDone) {
                            ChangedToolboxButtonState(imgPause, false);
                            ChangedToolboxButtonState(imgResume, false);
                            ChangedToolboxButtonState(imageStop, false);
                            ChangedToolboxButtonState(imageDel, true);
                        } else if (task.InternalScheduleStatus == V2vTaskState.prempted) {
                            LogHelper.Log("Wrong Task Status", LogType.Error);
                        } else {
                            Debug.Assert(false, "Unknown Task Status");
                        }
                    }
                } else {
                    // With several tasks selected every action is offered. The click handlers skip
                    // tasks in states that do not allow the action, and delete refuses the whole
                    // batch.
                    ChangedToolboxButtonState(imgPause, true);
                    ChangedToolboxButtonState(imgResume, true);
                    ChangedToolboxButtonState(imageStop, true);
                    ChangedToolboxButtonState(imageDel, true);
                }
            } else {
                // With nothing selected, only pause and resume are changed here. Stop and delete
                // keep whatever state they had last.
                ChangedToolboxButtonState(imgPause, anySelected);
                ChangedToolboxButtonState(imgResume, anySelected);
            }
        }

        /// <summary>
        /// A disabled button is also faded to 30% opacity.
        /// </summary>
        void ChangedToolboxButtonState(Button button, bool isEnable) {
            button.IsEnabled = isEnable;
            button.Opacity = isEnable ? 1 : 0.3;
        }


        //For Third DataGird
        private void ThridGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e) {
            switch (e.Column.Header.ToString()) {
                case "Peer":
                    e.Column.Header = Strings.receiver;
                    break;
                case "CompletedSize":
                    e.Column.Header = Strings.transfered;
                    break;
                case "Progress":
                    e.Column.Header = Strings.progress;
                    break;
                case "Speed":
                    e.Column.Header = Strings.speed;
                    break;
                case "Status":
                    e.Column.Header = Strings.status;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Hides Index, FileItems, Enabled and IsPaused, and gives the remaining known task
        /// properties localized headers.
        /// </summary>
        private void dgTaskList_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e) {
            switch (e.Column.Header.ToString()) {
                case "Index":
                case "FileItems":
                case "Enabled":
                case "IsPaused":
                    e.Cancel = true;
                    break;
                case "Name":
                    e.Column.Header = Strings.taskName;
                    break;
                case "Priority":
                    e.Column.Header = Strings.priority;
                    break;
                case "Schedule":
                    e.Column.Header = Strings.runTime;
                    break;
                case "Status":
                    e.Column.Header = Strings.enableStatus;
                    break;
                case "ScheduleStatus":
                    e.Column.Header = Strings.currentState;
                    break;
                case "Progress":
                    e.Column.Header = Strings.totalProgress;
                    break;
                case "Speed":
                    e.Column.Header = Strings.totalSpeed;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Toggles the details of the nearest enclosing row. This does not go through
        /// ChangeRowHeader, so HeaderDic and the arrow are not updated for it.
        /// </summary>
        private void InnerGridCell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DataGridRow row = GetRowFromInnerElement(sender);
            if (row != null) {
                // Assumes the row's first visual child is a Grid whose fourth child is the details
                // presenter. A template with fewer children would fail here.
                DataGridDetailsPresenter details = (((row.GetVisualChildren()[0] as Grid).GetVisualChildren())[3] as DataGridDetailsPresenter);
                DataGridDetailsPresenter presenter;
                this.GetTypedElementFromInnerElement(row, out presenter);

                if (row.DetailsVisibility == Visibility.Visible) {
                    row.DetailsVisibility = Visibility.Collapsed;
                } else {
                    row.DetailsVisibility = Visibility.Visible;
                }
            }
        }

        private void ThridGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {

        }

        /// <summary>
        /// Walks up from the clicked cell grid to its DataGridRow and raises TaskListRowClick,
        /// which toggles that row's details.
        /// </summary>
        private void OuterGridCell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            Grid grid = sender as Grid;
            if (grid != null) {
                DependencyObject obj = VisualTreeHelper.GetParent(grid);
                while (obj.GetType() != typeof(DataGridRow) && obj != null) {
                    obj = VisualTreeHelper.GetParent(obj);
                }
                if (obj != null) {
                    if (TaskListRowClick != null)
                        TaskListRowClick(this, new RowClickEventArgs(obj as DataGridRow));
                }
            }
        }

        /// <summary>
        /// A click on the row header raises the same row-click event as a cell click.
        /// </summary>
        private void OutDataGridRowHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            DataGridRow row = GetRowFromInnerElement(sender);
            if (row != null) {
                if (TaskListRowClick != null)
                    TaskListRowClick(this, new RowClickEventArgs(row));
            }
        }

        //For InnerDataGrid SelectItems
        private void InnerDataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Shift does nothing. Control adds the row's task to the outer selection if it is not
            // already there. Otherwise the row becomes the only selected task.
            DataGridRow row = GetRowFromInnerElement(sender);
            if (row != null) {
                if (Keyboard.Modifiers == ModifierKeys.Shift) {

                } else if (Keyboard.Modifiers == ModifierKeys.Control) {
                    if (!dgTaskList.SelectedItems.Contains(row.DataContext)) {
                        dgTaskList.SelectedItems.Add(row.DataContext);
                    }
                } else
                    dgTaskList.SelectedIndex = row.GetIndex();
            }
        }

        /// <summary>
        /// Starts from the element's parent, so the element itself never matches. The type test is
        /// exact, so derived types do not match. The result is null when no ancestor matches.
        /// </summary>
        void GetTypedElementFromInnerElement<TResult>(Object element, out TResult result) where TResult : DependencyObject {
            DependencyObject dpObject = element as DependencyObject;
            if (dpObject != null) {
                dpObject = VisualTreeHelper.GetParent(dpObject);
                while (dpObject != null && dpObject.GetType() != typeof(TResult)) {
                    dpObject = VisualTreeHelper.GetParent(dpObject);
                }
            }
            result = dpObject as TResult;
        }

        /// <summary>
        /// Same parent walk as GetTypedElementFromInnerElement, fixed to DataGridRow.
        /// </summary>
        DataGridRow GetRowFromInnerElement(Object element) {
            DependencyObject dpObject = element as DependencyObject;
            if (dpObject != null) {
                dpObject = VisualTreeHelper.GetParent(dpObject);
                while (dpObject != null && dpObject.GetType() != typeof(DataGridRow)) {
                    dpObject = VisualTreeHelper.GetParent(dpObject);
                }
            }
            return dpObject as DataGridRow;
        }

        /// <summary>
        /// Same parent walk, fixed to DataGridColumnHeader.
        /// </summary>
        DataGridColumnHeader GetColumnHeaderFromInnerElement(Object element) {
            DependencyObject dpObject = element as DependencyObject;
            if (dpObject != null) {
                dpObject = VisualTreeHelper.GetParent(dpObject);
                while (dpObject != null && dpObject.GetType() != typeof(DataGridColumnHeader)) {
                    dpObject = VisualTreeHelper.GetParent(dpObject);
                }
            }
            return dpObject as DataGridColumnHeader;
        }

        // Collapse All RowDetails When ToggleButton of DataGridColumnHeader is Checked 
        private void OuterDataGridColumnHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Hit-tests a 10-by-1 pixel strip centred on the click in root-visual coordinates. If
            // it finds a 1-pixel-wide Rectangle, the click is treated as being on that line and
            // the row details stay open. Otherwise every expanded row is collapsed.
            Point point = e.GetPosition(null);
            Rect rect = new Rect(new Point(point.X - 5, point.Y), new Point(point.X + 5, point.Y + 1));
            IEnumerable<UIElement> uieleList = VisualTreeHelper.FindElementsInHostCoordinates(rect, Application.Current.RootVisual);
            bool isContains = uieleList.Where(ue => ue.GetType() == typeof(Rectangle) && (ue as Rectangle).Width == 1).Any();
            if (!isContains)
                CollapseAllRowDetails();
        }

        /// <summary>
        /// One pending height shared by every inner grid. A size change in one inner grid
        /// overwrites a height still pending from another.
        /// </summary>
        double _pendingHeight = double.NaN;

        /// <summary>
        /// Pins the parent StackPanel to the inner grid's new height. Removing the handler before
        /// adding it keeps exactly one subscription however often the size changes.
        /// </summary>
        private void InnerDataGrid_SizeChanged(object sender, SizeChangedEventArgs e) {
            StackPanel stackPanel = (sender as DataGrid).Parent as StackPanel;
            _pendingHeight = e.NewSize.Height;
            stackPanel.Height = _pendingHeight;
            stackPanel.SizeChanged -= new SizeChangedEventHandler(sp_SizeChanged);
            stackPanel.SizeChanged += new SizeChangedEventHandler(sp_SizeChanged);
        }

        /// <summary>
        /// Once the panel reports the pinned height, the handler forgets it, unsubscribes and
        /// clears the explicit Height so the panel sizes itself again.
        /// </summary>
        private void sp_SizeChanged(object sender, SizeChangedEventArgs e) {
            if (_pendingHeight == e.NewSize.Height) {
                _pendingHeight = double.NaN;
                StackPanel stackPanel = sender as StackPanel;
                stackPanel.SizeChanged -= new SizeChangedEventHandler(sp_SizeChanged);
                stackPanel.ClearValue(StackPanel.HeightProperty);
            }
        }

        private void ColumnHeadersPresenter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            // Marking the event handled stops the click from routing on to handlers on ancestor
            // elements.
            e.Handled = true;
        }

        /// <summary>
        /// Shows the add/edit page in a child window with no overlay. The page's Close event closes
        /// the window.
        /// </summary>
        void PopAddTaskPage(AddTask page) {
            SyrirenChildWindow win = new SyrirenChildWindow();
            win.Content = page;
            win.OverlayBrush = null;

            page.Close += (object e, EventArgs m) => {
                win.Close();
            };


            win.Title = Strings.addNewTask;
            win.FontSize = 13.333;
            win.Show();
        }

        internal void imgNewTask_MouseLeftButtonDown(object sender, RoutedEventArgs e) {
            // A null task opens the page for a new task.
            AddTask page = new AddTask(this.V2vEngine, this, null);
            PopAddTaskPage(page);
        }

        private void imgEditTask_MouseLeftButtonDown(object sender, RoutedEventArgs e) {
            // Passes the selected Task for editing. If the selection is not a Task, the page
            // receives null.
            AddTask page = new AddTask(this.V2vEngine, this, dgTaskList.SelectedItem as Task);
            PopAddTaskPage(page);
        }

        /// <summary>
        /// Sends a pause command for each selected task that is working or idle, and skips the
        /// rest.
        /// </summary>
        private void imgPause_MouseLeftButtonDown(object sender, RoutedEventArgs e) {
            foreach (Task task in dgTaskList.SelectedItems) {
                ushort state = task.InternalScheduleStatus;
                if (state == V2vTaskState.working ||
                    state == V2vTaskState.idle) {

                    ControlTaskArg arg = new ControlTaskArg(task.Index);
                    // On success, the task's transfer figures are reset and the returned state is
                    // applied through the status-change handler, which also refreshes the toolbar.
                    // A failure names the task and its index.
                    arg.Completed += (object e1, AsyncArgs m) => {
                        uint err = arg.Error;
                        if (err != 0u) {
                            MsgBox.Error(
                                string.Format(Strings.pauseTaskF1, task.Name, task.Index),
                                "PauseTask");
                        } else {
                            task.ResetTransferState(true);
                            this.V2vEngine_OnTaskStatusChanged(arg.NewState);
                        }
                    };
                    this.V2vEngine.PauseTask(arg);
                }
            }
        }

        /// <summary>
        /// Sends a resume command only for paused tasks and applies the returned state on success.
        /// </summary>
        private void imgResume_MouseLeftButtonDown(object sender, RoutedEventArgs e) {
            foreach (Task task in dgTaskList.SelectedItems) {
                ushort state = task.InternalScheduleStatus;
                if (state == V2vTaskState.paused) {
                    ControlTaskArg arg = new ControlTaskArg(task.Index);
                    arg.Completed += (object e1, AsyncArgs m) => {
                        uint err = arg.Error;
                        if (err != 0u) {
                            MsgBox.Error(
                                string.Format(Strings.resumeTaskF1, task.Name, task.Index),
                                "ResumeTask");
                        } else {
                            this.V2vEngine_OnTaskStatusChanged(arg.NewState);
                        }
                    };
                    this.V2vEngine.ResumeTask(arg);
                }
            }
        }

        /// <summary>
        /// Sends a stop command for paused, working or idle tasks and applies the returned state on
        /// success.
        /// </summary>
        private void imageStop_MouseLeftButtonDown(object sender, RoutedEventArgs e) {
            foreach (Task task in dgTaskList.SelectedItems) {
                ushort state = task.InternalScheduleStatus;
                if (state == V2vTaskState.paused ||
                    state == V2vTaskState.working ||
                    state == V2vTaskState.idle) {

                    ControlTaskArg arg = new ControlTaskArg(task.Index);
                    arg.Completed += (object e1, AsyncArgs m) => {
                        uint err = arg.Error;
                        if (err != 0u) {
                            MsgBox.Error(
                                string.Format(Strings.stopTaskF1, task.Name, task.Index),
                                "StopTaskAsync");
                        } else {
                            this.V2vEngine_OnTaskStatusChanged(arg.NewState);
                        }
                    };
                    this.V2vEngine.StopTaskAsync(arg);
                }
            }
        }

        /// <summary>
        /// Deletion checks the selection first. If any selected task is paused, working or idle, an
        /// error is shown and nothing is removed.
        /// </summary>
        private void imageDel_MouseLeftButtonDown(object sender, RoutedEventArgs e) {
            bool anyFailed = false;

            List<Task> seled = new List<Task>();

            foreach (var item in dgTaskList.SelectedItems) {
                Task task = (Task)item;
                seled.Add(task);
                switch (task.InternalScheduleStatus) {
                    case V2vTaskState.paused:
                    case V2vTaskState.working:
                    case V2vTaskState.idle:
                        MsgBox.Error(Strings.delTaskF1);
                        return;
                    //no exists or done
                    case V2vTaskState.nonExistsOrDone:
                    //prioritizing
                    case V2vTaskState.prioritizing:
                        break;
                    //preempted
                    case V2vTaskState.prempted:
                        break;
                }
            }


            // Each task is removed from the engine one at a time. A task leaves the list only if
            // its removal succeeded, and any failure produces a single summary message at the end.
            foreach (Task task in seled) {
                uint err = V2vEngine.RemoveTask(task.Index);
                Tools.NotifyFail(err);
                if (err != Code.Enm.NoError)
                    anyFailed = true;
                else 
                    Tasks.Remove(task);
            }
            if (anyFailed) {
                MsgBox.Error(Strings.delTaskF2);
            }
        }

        private void imageRefresh_MouseLeftButtonDown(object sender, RoutedEventArgs e) {
            // Delegates the refresh to ReceivePage.Current.
            ReceivePage.Current.Refresh();
        }

        private void bConfig_Click(object sender, RoutedEventArgs e) {
            // Opens the settings window with no overlay brush.
            WinConfig win = new WinConfig();
            win.OverlayBrush = null;
            win.Show();
        }

        #endregion

    }
}
