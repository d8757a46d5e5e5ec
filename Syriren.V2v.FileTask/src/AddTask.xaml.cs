/*
 * Builds a user control for creating or editing a file-sending task: the user picks files, the
 * peers that receive them, a name, a priority, an enabled flag and a schedule (run now, weekly on
 * chosen weekdays, or once on a date), each with an hour, minute and second. Two views share the
 * data: Basic edits one file list and one peer list that apply to every file, while Advanced edits
 * a grid of TaskItems that each carry their own peers. Setting Mode copies data between the two
 * views' collections. btnAddTask_Click validates the input, builds a TaskAttribute that maps each
 * file path to its peers' IP addresses, calls the engine's AddTask or EditTask depending on
 * whether a task was passed in, and raises Close on success. The time is kept in step between
 * three combo boxes and a free-text box, with _ignoreNextTextChanged stopping programmatic text
 * writes from being parsed back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Syriren.Controls;
using Syriren.Controls.OpenFileDialog;
using Syriren.Domain.V2v2;
using Syriren.FileSystem;
using Syriren.Manage.MemberList;
namespace Syriren.V2v.FileTask
{
    public partial class AddTask : UserControl, IFileSizeProvider
    {
        /// <summary>
        /// Each read increments _zIndex and returns the new value, so the panel that receives it
        /// sits above any panel given an earlier value. The first read returns 1. UpdateRunMode
        /// uses this to bring the week or date panel to the front.
        /// </summary>
        private int AutoIncZindex
        {
            get
            {
                return ++_zIndex;
            }
        }

        /// <summary>
        /// A Basic request is refused when the advanced items cannot be shown as one shared peer
        /// list. Any accepted value is stored and then UpdateAddTadkView runs, which also copies
        /// data between the two views' collections.
        /// </summary>
        private AddTaskView Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                // 检查是否允许切换到基本模式,不允许则提示
                if (value == AddTaskView.Basic && !CanShowInBasicView())
                {
                    MsgBox.Error(Syriren.V2v.Resources.Strings.addTaskTip1);
                    // Returning here leaves _mode and the visible view unchanged, so the user
                    // stays in the current view.
                    return;
                }
                _mode = value;
                UpdateAddTadkView(value);
            }
        }
        /// <summary>
        /// Rows of the advanced grid and the list that is submitted to the engine; in Basic mode it
        /// is rebuilt from the basic lists just before submitting.
        /// </summary>
        private ObservableCollection<TaskItem> _taskItemList;
        /// <summary>
        /// Kept in a field because dlg_Close reads its Files only after the child window has
        /// closed.
        /// </summary>
        private SyrirenOpenFileDialog _dlg;
        private Self _v2vEngine;
        private SendPage _parent;
        /// <summary>
        /// The Basic view's single peer list, given to every file when the task is built in Basic
        /// mode.
        /// </summary>
        private ObservableCollection<Member> _currentPeerList = new ObservableCollection<Member>();
        private ObservableCollection<FileNode> _currentFileList = new ObservableCollection<FileNode>();
        /// <summary>
        /// A checkbox's position in this list is the weekday index stored in Schedule.Days, so cb0
        /// maps to 0 and cb6 to 6, both when loading and when saving.
        /// </summary>
        private List<CheckBox> _dayCheckBoxes;
        /// <summary>
        /// The task being edited, or null when a new task is created; this decides between AddTask
        /// and EditTask on submit.
        /// </summary>
        private Task _baseTask;
        private int _zIndex;
        /// <summary>
        /// One worker serves every GetFileSize call; a request that arrives while it is busy is
        /// dropped.
        /// </summary>
        private BackgroundWorker _bw = new BackgroundWorker();
        private AddTaskView _mode;
        /// <summary>
        /// Stays false for the whole constructor so that choosing Advanced there does not replace
        /// the loaded _taskItemList with the still-empty basic lists.
        /// </summary>
        private bool _inited;
        /// <summary>
        /// Set just before code writes to txtTime, so the TextChanged event raised by that write is
        /// consumed instead of being parsed back into the combo boxes.
        /// </summary>
        private bool _ignoreNextTextChanged;
        private bool _txtTimeFocused;

        /// <summary>
        /// 当用户点击关闭按钮时发生。
        /// </summary>
        public event EventHandler Close;

        /// <summary>
        /// The task parameter may be null for a new task. The constructor sets defaults, fills the
        /// time combo boxes, copies an existing task into the controls, and finally picks Basic or
        /// Advanced.
        /// </summary>
        public AddTask(Self v2vEngine, SendPage parent, Task task)
        {
            InitializeComponent();

            // At design time the constructor stops here, so nothing touches the engine, the parent
            // or the lists.
            if (System.ComponentModel.DesignerProperties.IsInDesignTool)
                return;

            UpdateTimeWaterMark();

            rbEnable.IsChecked = true;
            rbDisable.IsChecked = false;
            rbRunNow.IsChecked = true;
            rbRunEveryWeek.IsChecked = false;
            rbRunAtDate.IsChecked = false;
            lstPeerList.ItemsSource = _currentPeerList;
            lstFile.ItemsSource = _currentFileList;
            _dayCheckBoxes = new List<CheckBox> { cb0, cb1, cb2, cb3, cb4, cb5, cb6 };
            _taskItemList = new ObservableCollection<TaskItem>();
            MouseWheelHelper.AddClient(dgFileList);
            dgFileList.ItemsSource = _taskItemList;
            _v2vEngine = v2vEngine;
            _parent = parent;
            MouseWheelHelper.AddClient(lstFile);
            MouseWheelHelper.AddClient(listWrapper);

            dpDate.SelectedDate = DateTime.Now;
            // Item i holds the text of i, so SelectedIndex is read and written as the hour itself
            // (0 to 23); the minute and second loops do the same with 0 to 59.
            for (int i = 0; i < 24; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = i.ToString();
                cbHour.Items.Add(item);
            }
            cbHour.SelectedIndex = 0;
            for (int i = 0; i < 60; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = i.ToString();
                cbMinute.Items.Add(item);
            }
            cbMinute.SelectedIndex = 0;

            for (int i = 0; i < 60; i++)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = i.ToString();
                cbSecond.Items.Add(item);
            }
            cbSecond.SelectedIndex = 0;

            _baseTask = task;
            if (_baseTask != null)
            {
                txtName.Text = task.Name;
                txtPriority.Text = task.Priority.ToString();
                rbEnable.IsChecked = task.Enabled;
                rbDisable.IsChecked = !task.Enabled;

                // A non-empty Days list marks a weekly task. Otherwise a non-zero Year marks a
                // run-at-date task, and anything else is treated as run now.
                if (_baseTask.Schedule.Days != null && _baseTask.Schedule.Days.Count > 0)
                {
                    rbRunEveryWeek.IsChecked = true;
                    foreach (var dayIndex in task.Schedule.Days)
                        _dayCheckBoxes[dayIndex].IsChecked = true;

                    cbHour.SelectedIndex = task.Schedule.Hour;
                    cbMinute.SelectedIndex = task.Schedule.Minute;
                    cbSecond.SelectedIndex = task.Schedule.Second;
                }
                else
                {
                    // Year is stored as years since 1900 and Month counts from zero, so adding
                    // 1900 and 1 gives DateTime's calendar year and 1-based month; stored Month 0
                    // becomes month 1.
                    if (_baseTask.GetTaskAttribute().Schedule.Year != 0)
                    {
                        rbRunAtDate.IsChecked = true;
                        DateTime date = new DateTime(
                            _baseTask.GetTaskAttribute().Schedule.Year + 1900,
                            _baseTask.GetTaskAttribute().Schedule.Month + 1,
                            _baseTask.GetTaskAttribute().Schedule.Mday
                            );
                        dpDate.SelectedDate = date;
                    }
                    else
                    {
                        rbRunNow.IsChecked = true;
                    }
                    cbHour.SelectedIndex = task.Schedule.Hour;
                    cbMinute.SelectedIndex = task.Schedule.Minute;
                    cbSecond.SelectedIndex = task.Schedule.Second;
                }
                // Writes the loaded hour, minute and second into txtTime as HH:MM:SS without the
                // text being parsed back.
                ComboBoxTime_DropDownClosed(null, null);
                foreach (TaskItem item in task.FileItems)
                    _taskItemList.Add(item);
            }

            // With _inited still false, an Advanced choice here only switches the visible grid and
            // keeps the loaded items.
            if (CanShowInBasicView())
                Mode = AddTaskView.Basic;
            else
                Mode = AddTaskView.Advanced;

            _inited = true;
        }

        //判断是否能用基本模式显示文件任务列表
        private bool CanShowInBasicView()
        {
            // Zero or one item always fits Basic. With more items, each later item must have the
            // same number of peers as the first (checked only when the first has peers), and none
            // of its peers may have a Uin missing from the first item's list. For example, first
            // {A,B} and later {B,A} passes, later {A} fails on count, and later {A,C} fails on C.
            if (_taskItemList == null || _taskItemList.Count <= 1)
                return true;

            TaskItem firstItem = _taskItemList[0];
            // Peers are compared by Uin only, so their order does not matter.
            var peerList = firstItem.Peers.Select(info => info.Peer.Uin).ToList();
            for (int i = 1; i < _taskItemList.Count; ++i)
            {
                // When the first item has no peers, this count check is skipped, but the Uin check
                // below still rejects any peer because peerList is empty.
                if (_taskItemList[i].Peers.Count != firstItem.Peers.Count)
                    if (firstItem.Peers.Count > 0)
                        return false;

                if (_taskItemList[i].Peers.Where(info => !peerList.Contains(info.Peer.Uin)).Any())
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Opens the file picker in a child window. The dialog's Close closes the window, and the
        /// window's Closed runs dlg_Close, so the chosen files are merged however the window ends
        /// up closing.
        /// </summary>
        private void hybAddTaskItem_Click(object sender, RoutedEventArgs e)
        {
            _dlg = new SyrirenOpenFileDialog();
            _dlg.SelectMode = Syriren.Controls.OpenFileDialog.SelectMode.Custom;
            var win = new SyrirenChildWindow();
            win.Content = _dlg;
            // The picker asks this control for file sizes through GetFileSize.
            _dlg.FileSizeProvider = this;
            win.Width = 820;
            win.Height = 480;
            _dlg.Close += (object sender2, EventArgs e2) =>
            {
                win.Close();
            };

            win.Closed += (object sender3, EventArgs e3) =>
            {
                dlg_Close(null, null);
            };
            win.Title = Syriren.V2v.Resources.Strings.addFile;
            win.FontSize = 13.333;
            win.Show();
        }

        private void dlg_Close(object sender, EventArgs e)
        {
            // New rows start with no peers. A path already in the grid, compared without regard to
            // case, is skipped, and this check also catches repeats within one selection because
            // each row is added before the next file is checked.
            List<FileNode> files = _dlg.Files;
            if (files.Count > 0)
            {
                foreach (FileNode node in files)
                {
                    TaskItem item = new TaskItem(node.Info.Path, node.IsDirectory, new List<string>());
                    bool repeat = false;
                    foreach (var existItem in _taskItemList)
                    {
                        if (existItem.FilePath.Equals(node.Info.Path, StringComparison.OrdinalIgnoreCase))
                        {
                            repeat = true;
                            break;
                        }
                    }
                    if (!repeat)
                        _taskItemList.Add(item);
                }
            }
        }

        private void dgFileList_AutoGeneratingColumn(object sender,
                        DataGridAutoGeneratingColumnEventArgs e)
        {
            // Only the Name and FilePath columns are kept, made read-only and given localized
            // headers. Peers and the transfer-status columns are cancelled. Any property not
            // listed keeps its default column.
            switch (e.Column.Header.ToString())
            {
                case "Name":
                    e.Column.Width = new DataGridLength(100);
                    e.Column.DisplayIndex = 0;
                    e.Column.IsReadOnly = true;
                    e.Column.Header = Syriren.V2v.Resources.Strings.name;
                    break;
                case "Peers":
                    e.Cancel = true;
                    break;
                case "FilePath":
                    e.Column.DisplayIndex = 2;
                    e.Column.IsReadOnly = true;
                    e.Column.Header = Syriren.V2v.Resources.Strings.path;
                    break;
                case "Size":
                case "Progress":
                case "Status":
                case "Speed":
                case "IsFolder":
                    e.Cancel = true;
                    break;
            }
        }

        private void PeerPicker_OnSelected(object sender, EventArgs e)
        {
            // The picker's Tag carries the TaskItem of its row. That item's peers are replaced by
            // the selected members wrapped in FilePeerInfo, and the cell edit is then cancelled to
            // leave edit mode.
            PeerPicker itemHost = sender as PeerPicker;
            TaskItem item = itemHost.Tag as TaskItem;
            if (item != null)
            {
                item.Peers = itemHost.SelectedMembers.Select(member => new FilePeerInfo(member)).ToList();
            }
            dgFileList.CancelEdit(DataGridEditingUnit.Cell);
        }

        private void hybRemoveTaskItem_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied first, because removing rows from the bound collection
            // changes SelectedItems while it is being walked.
            List<TaskItem> itemList = new List<TaskItem>();
            foreach (Object obj in dgFileList.SelectedItems)
            {
                TaskItem item = (TaskItem)obj;
                itemList.Add(item);
            }
            foreach(TaskItem item in itemList)
            {
                _taskItemList.Remove(item);
            }
        }

        private void hybApplySettingToAll_Click(object sender, RoutedEventArgs e)
        {
            // Gives every row the Peers of the single selected row; nothing changes when no row is
            // selected.
            TaskItem currentItem = dgFileList.SelectedItem as TaskItem;
            if (currentItem != null)
            {
                foreach (var item in _taskItemList)
                {
                    item.Peers = currentItem.Peers;
                }
            }
            // Resetting ItemsSource makes the grid rebuild its rows, so the new peer values are
            // shown.
            dgFileList.ItemsSource = null;
            dgFileList.ItemsSource = _taskItemList;
        }

        private void btnAddTask_Click(object sender, RoutedEventArgs e)
        {
            // In Basic mode the grid list is rebuilt from the basic file list, and each item gets
            // the shared peer list.
            if (Mode == AddTaskView.Basic)
            {
                _taskItemList.Clear();
                foreach (FileNode node in _currentFileList)
                {
                    TaskItem item = new TaskItem(node.Info.Path, node.IsDirectory, _currentPeerList);
                    _taskItemList.Add(item);
                }
            }

            Dictionary<string, Domain.V2v2.TASK_FILE_PEER_ATTR> filePeers = new Dictionary<string, Syriren.Domain.V2v2.TASK_FILE_PEER_ATTR>();
            // The checks run in this order: no files, repeated names, a file without peers, empty
            // name, bad priority, then a missing weekday or date. Each failure shows an error and
            // returns before the engine is called.
            if (_taskItemList.Count == 0)
            {
                MsgBox.Error(Syriren.V2v.Resources.Strings.addTaskTip2);
                return;
            }
            // Repeats are found by lower-cased file name, not by path. For example, names a, b, A
            // give a list [a,b,a] with distinct values [a,b]. Removing one copy of each distinct
            // name leaves [a], the repeated name. The paths of all rows with that name are then
            // listed, each on its own line, with a blank line after each group.
            List<string> filenameList = _taskItemList.Select(item => item.Name.ToLower()).ToList();
            List<string> goodList = filenameList.Distinct().ToList();
            if (filenameList.Count != goodList.Count)
            {
                foreach (string name in goodList)
                    filenameList.Remove(name);
                filenameList = filenameList.Distinct().ToList();

                string repeatedNames = string.Empty;
                foreach (string name in filenameList)
                {
                    foreach (TaskItem t in _taskItemList)
                        if (t.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
                            repeatedNames = repeatedNames + "\n" + t.FilePath;
                    repeatedNames = repeatedNames + "\n";
                }
                MsgBox.Error(Syriren.V2v.Resources.Strings.addTaskTip9 + repeatedNames);
                return;
            }

            foreach (TaskItem item in _taskItemList)
            {
                if (item.Peers.Count == 0)
                {
                    MsgBox.Error(string.Format(Syriren.V2v.Resources.Strings.addTaskTip3, item.Name));
                    return;
                }
                // Each peer's IP text is turned into a uint by IPAddress.fromString, and the list
                // is stored under the item's FilePath together with its folder flag.
                List<uint> ipList = new List<uint>();
                foreach (FilePeerInfo info in item.Peers)
                    ipList.Add(Syriren.Net.IPAddress.fromString(info.Peer.IP));
                filePeers.Add(item.FilePath, new TASK_FILE_PEER_ATTR(ipList, item.IsFolder));
            }
            TaskAttribute attr = new TaskAttribute();
            attr.FilesPeers = filePeers;
            attr.NickName = txtName.Text.Trim();
            // The name is trimmed before this check, so a name made only of spaces counts as
            // empty.
            if (attr.NickName == string.Empty)
            {
                MsgBox.Error(Syriren.V2v.Resources.Strings.addTaskTip4);
                return;
            }
            int priority;
            if (!int.TryParse(txtPriority.Text, out priority))
            {
                MsgBox.Error(Syriren.V2v.Resources.Strings.addTaskTip5);
                return;
            }
            attr.Priority = priority;
            attr.Schedule = new TaskAttribute.SCHEDULE_TIME();

            attr.Enabled = rbEnable.IsChecked.Value;
            // Run now is saved as a one-time task with an empty Days list, and no date or time is
            // set here.
            if (rbRunNow.IsChecked.Value)
            {
                attr.RunOnce = true;
                attr.Schedule.Days = new List<ushort>();
            }
            else if (rbRunEveryWeek.IsChecked.Value)
            {
                attr.RunOnce = false;

                // A day's index is the checkbox's position in _dayCheckBoxes, so checking cb0 and
                // cb3 gives Days [0,3].
                List<ushort> dayIndexList = _dayCheckBoxes.Where(cb => cb.IsChecked.Value).Select(cb => (ushort)_dayCheckBoxes.IndexOf(cb)).ToList();
                if (dayIndexList.Count == 0)
                {
                    MsgBox.Error(Syriren.V2v.Resources.Strings.addTaskTip6);
                    return;
                }
                attr.Schedule.Days = dayIndexList;
                // The date fields are zeroed, so when the task is reloaded the constructor
                // recognises it by Days alone.
                attr.Schedule.Year = 0;
                attr.Schedule.Month = 0;
                attr.Schedule.Mday = 0;
                attr.Schedule.Hour = (ushort)this.cbHour.SelectedIndex;
                attr.Schedule.Minute = (ushort)this.cbMinute.SelectedIndex;
                attr.Schedule.Second = (ushort)this.cbSecond.SelectedIndex;
            }
            else if (rbRunAtDate.IsChecked.Value)
            {
                attr.RunOnce = true;
                attr.Schedule.Days = new List<ushort>();
                if (dpDate.SelectedDate != null)
                {
                    // This is the inverse of the constructor's conversion: years since 1900 and a
                    // zero-based month. Math.Max turns years before 1900 into 0; month 12 is
                    // stored as 11.
                    attr.Schedule.Year = Math.Max(dpDate.SelectedDate.Value.Year - 1900, 0);
                    attr.Schedule.Month = dpDate.SelectedDate.Value.Month - 1;
                    attr.Schedule.Mday = dpDate.SelectedDate.Value.Day;
                }
                else
                {
                    MsgBox.Error(Syriren.V2v.Resources.Strings.addTaskTip6);
                    return;
                }
                attr.Schedule.Hour = (ushort)this.cbHour.SelectedIndex;
                attr.Schedule.Minute = (ushort)this.cbMinute.SelectedIndex;
                attr.Schedule.Second = (ushort)this.cbSecond.SelectedIndex;
            }

            // For a new task, the engine returns 0 on success and hands back the new index. A Task
            // built from the same attributes is added to the parent and its schedule status is
            // refreshed before the control closes.
            if (_baseTask == null)
            {
                uint taskIndex;
                var result = _v2vEngine.AddTask(attr, out taskIndex);
                if (result == 0)
                {
                    var newTask = new Task(attr, taskIndex);
                    _parent.AddTask(newTask);
                    _parent.UpdateTaskScheduleStatus(newTask);
                    OnClose();
                }
                else
                {
                    // One specific engine code gets its own message; every other non-zero code is
                    // shown in hex through the editTaskF1 format.
                    if (result == 0xfe00000c)
                    {
                        MsgBox.Error(Syriren.V2v.Resources.Strings.addTaskTip8);
                    }
                    else
                    {
                        MsgBox.Error(string.Format(Syriren.V2v.Resources.Strings.editTaskF1, Tools.ParseHexString(result)));
                    }
                }
            }
            else
            {
                // An edit keeps the existing index, and _baseTask is updated in place only after
                // the engine accepts the change.
                var result = _v2vEngine.EditTask(_baseTask.Index, attr);
                if (result == 0)
                {
                    var newTask = new Task(attr, _baseTask.Index);
                    _baseTask.Update(newTask);
                    // After the update, an information message is shown only when the task is
                    // working, paused or idle; any other state closes silently.
                    switch (_baseTask.InternalScheduleStatus)
                    {
                        case V2vTaskState.working:
                        case V2vTaskState.paused:
                        case V2vTaskState.idle:
                            MsgBox.Info(Syriren.V2v.Resources.Strings.addTaskTip7);
                            break;
                    }
                    OnClose();
                }
                else
                {
                    if (result == 0xfe00000c)
                    {
                        MsgBox.Error(Syriren.V2v.Resources.Strings.addTaskTip8);
                    }
                    else
                    {
                        MsgBox.Error(string.Format(Syriren.V2v.Resources.Strings.editTaskF1, Tools.ParseHexString(result)));
                    }
                }
            }
        }

        /// <summary>
        /// Remove works on any selection. Apply-to-all needs exactly one row, because
        /// hybApplySettingToAll_Click reads SelectedItem.
        /// </summary>
        private void UpdateButtonState()
        {
            hybRemoveTaskItem.IsEnabled = dgFileList.SelectedItems.Count > 0;
            hybApplySettingToAll.IsEnabled = dgFileList.SelectedItems.Count == 1;
        }

        /// <summary>
        /// Raises Close only when something has subscribed; closing is left to the subscriber.
        /// </summary>
        private void OnClose()
        {
            if (this.Close != null)
                Close.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The three schedule handlers and the two enable handlers all call UpdateRunMode, because
        /// both choices change the layout and the button caption.
        /// </summary>
        private void rbRunNow_Checked(object sender, RoutedEventArgs e)
        {
            UpdateRunMode();
        }

        private void rbRunEveryWeek_Checked(object sender, RoutedEventArgs e)
        {
            UpdateRunMode();
        }

        private void rbRunAtDate_Checked(object sender, RoutedEventArgs e)
        {
            UpdateRunMode();
        }

        private void rbEnable_Checked(object sender, RoutedEventArgs e)
        {
            UpdateRunMode();
        }

        private void rbDisable_Checked(object sender, RoutedEventArgs e)
        {
            UpdateRunMode();
        }

        private void UpdateRunMode()
        {
            // Run now hides the schedule and priority rows and forces the priority text to "1", so
            // a run-now task is submitted with priority 1. The button reads Send when the task is
            // enabled and Submit when it is disabled.
            if (rbRunNow.IsChecked.Value)
            {
                gdRunModeLine1.Visibility = Visibility.Collapsed;
                spRunModeLine2.Visibility = Visibility.Collapsed;
                tbRunTime.Visibility = Visibility.Collapsed;
                txtPriority.Text = "1";
                tbPrioorityTip.Visibility = Visibility.Collapsed;
                spPriority.Visibility = Visibility.Collapsed;
                if (rbEnable.IsChecked.Value)
                    btnAddTask.Content = Syriren.V2v.Resources.Strings.sendButton;
                else
                    btnAddTask.Content = Syriren.V2v.Resources.Strings.submitButton;
            }
            else
            {
                // Any scheduled mode shows the time and priority rows and brings the week or date
                // panel in front of the other through AutoIncZindex.
                gdRunModeLine1.Visibility = Visibility.Visible;
                spRunModeLine2.Visibility = Visibility.Visible ;
                tbRunTime.Visibility = Visibility.Visible;
                if (rbRunEveryWeek.IsChecked.Value)
                {
                    spWeek.SetValue(Canvas.ZIndexProperty, AutoIncZindex);
                }
                else
                {
                    spDate.SetValue(Canvas.ZIndexProperty, AutoIncZindex);
                }
                tbPrioorityTip.Visibility = Visibility.Visible;
                spPriority.Visibility = Visibility.Visible;
                btnAddTask.Content = Syriren.V2v.Resources.Strings.submitButton;
            }
        }

        // 获取文件大小
        public void GetFileSize(string file, GetFileSizeCallBack callback)
        {
            // A request that arrives while the worker is busy is dropped, and its callback is
            // never called. Otherwise the engine call runs on the worker thread. The completed
            // handler detaches both handlers, so the next call starts with only its own, and then
            // passes the size to the callback.
            if (_bw.IsBusy)
                return;

            UInt64 size = 0;
            uint ret = 0;
            DoWorkEventHandler work = (object sender, DoWorkEventArgs e) =>
            {
                ret = _v2vEngine.GetFileSize(file, out size);
            };
            // Declared as null first, so that the lambda can refer to itself when it unsubscribes.
            RunWorkerCompletedEventHandler completed = null;
            completed = (object sender, RunWorkerCompletedEventArgs e) =>
            {
                _bw.DoWork -= work;
                _bw.RunWorkerCompleted -= completed;
                callback.Invoke(size);
            };
            _bw.DoWork += work;
            _bw.RunWorkerCompleted += completed;
            _bw.RunWorkerAsync();
        }

        private void txtTime_GotFocus(object sender, RoutedEventArgs e)
        {
            _txtTimeFocused = true;
            UpdateTimeWaterMark();
        }

        private void txtTime_LostFocus(object sender, RoutedEventArgs e)
        {
            _txtTimeFocused = false;
            // Spaces are stripped, and TextTime.IsValid returns a normalised form. If that form
            // differs from the box text, the flag is set so that writing it back is not parsed
            // again.
            string text = txtTime.Text.Replace(" ", "");
            string reformatedText;
            if (TextTime.IsValid(text, out reformatedText))
            {
                if (txtTime.Text != reformatedText)
                    _ignoreNextTextChanged = true;
                txtTime.Text = reformatedText;
            }
            else
            {
                // Invalid text is replaced by the time currently in the combo boxes, which undoes
                // the edit.
                ComboBoxTime_DropDownClosed(null, null);
            }
        }

        private void txtTime_KeyDown(object sender, KeyEventArgs e)
        {
            // Only digits from the top row or the number pad, Enter, Tab and Key.Unknown reach the
            // box; every other key is swallowed.
            if (e.Key != Key.Enter && e.Key != Key.Unknown && e.Key != Key.Tab
                && !(e.Key >= Key.D0 && e.Key <= Key.D9)
                && !(e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
                e.Handled = true;
            }
        }

        private void txtTime_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateTimeWaterMark();
            // A programmatic write uses up the flag once; any other change is parsed straight into
            // the combo boxes as the user types.
            if (_ignoreNextTextChanged)
                _ignoreNextTextChanged = false;
            else
                UpdateTime(txtTime.Text.Replace(" ", ""));
        }

        private void UpdateTime(string text)
        {
            int hour, minute, sec;
            // Valid text sets the combo boxes directly, because each index equals its value.
            if (TextTime.IsValid(text, out hour, out minute, out sec))
            {
                cbHour.SelectedIndex = hour;
                cbMinute.SelectedIndex = minute;
                cbSecond.SelectedIndex = sec;
            }
            else if (txtTime.Text == string.Empty)
            {
                cbHour.SelectedIndex = 0;
                cbMinute.SelectedIndex = 0;
                cbSecond.SelectedIndex = 0;
            }
        }

        private void UpdateTimeWaterMark()
        {
            // The tip is hidden whatever the focus state.
            txtTimeTip.Visibility = Visibility.Collapsed;
        }

        private void ComboBoxTime_DropDownClosed(object sender, EventArgs e)
        {
            // Each index is written with two digits, so hour 9, minute 5 and second 0 give
            // "09:05:00".
            var text = string.Format("{0:D2}:{1:D2}:{2:D2}", cbHour.SelectedIndex, cbMinute.SelectedIndex,
                cbSecond.SelectedIndex);
            if (txtTime.Text != text)
                _ignoreNextTextChanged = true;
            txtTime.Text = text;
        }

        private void dgFileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateButtonState();
        }

        private void dgFileList_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateButtonState();
        }

        private void LocalizeDataGridColumnHeader()
        {
            foreach (DataGridColumn column in dgFileList.Columns)
            {
                // Only a column whose header text is exactly "sendTo" is given the localized
                // header.
                if (column.Header.ToString() == "sendTo")
                {
                    column.Header = Syriren.V2v.Resources.Strings.sendTo;
                }
            }
        }

        private void dgFileList_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        
        private void txtName_GotFocus(object sender, RoutedEventArgs e)
        {
            // Selecting all the text lets typing replace the whole name.
            txtName.SelectAll();
        }

        private void hybGoAdvancedView_Click(object sender, RoutedEventArgs e)
        {
            Mode = AddTaskView.Advanced;
        }

        private void hybGoBasicView_Click(object sender, RoutedEventArgs e)
        {
            Mode = AddTaskView.Basic;
        }

        private void UpdateAddTadkView(AddTaskView view)
        {
            // Shows one grid and hides the other, then copies data into the collections of the
            // view being shown.
            gdAdvancedView.Visibility = view == AddTaskView.Advanced ? Visibility.Visible : Visibility.Collapsed;
            gdBasicView.Visibility = view == AddTaskView.Basic ? Visibility.Visible : Visibility.Collapsed;

            if (_taskItemList != null)
            {
                if (view == AddTaskView.Basic)
                {
                    _currentFileList.Clear();
                    _currentPeerList.Clear();
                    foreach (var item in _taskItemList)
                    {
                        // The display name is the last path segment after any trailing backslash
                        // is trimmed, so a path ending in "\logs\" shows "logs".
                        string name = item.FilePath.TrimEnd('\\');
                        name = name.Substring(name.LastIndexOf('\\') + 1);
                        uint flag = item.IsFolder ? FileFlag.DIRECTORY : FileFlag.NORMAL;
                        _currentFileList.Add(new FileNode(name, item.FilePath, flag));
                    }
                    // Only the first item's peers are shown; CanShowInBasicView has already
                    // required the others to have the same peers.
                    if (_taskItemList.Count > 0)
                        foreach (var item in _taskItemList[0].Peers)
                        {
                            _currentPeerList.Add(item.Peer);
                        }
                }
                else if (view == AddTaskView.Advanced)
                {
                    // Outside the constructor, the grid list is rebuilt from the basic lists, and
                    // each file gets the basic peer list.
                    if (_inited)
                    {
                        _taskItemList.Clear();
                        foreach (var item in _currentFileList)
                        {
                            TaskItem taskItem = new TaskItem(item.Info.Path, item.IsDirectory, _currentPeerList);
                            _taskItemList.Add(taskItem);
                        }
                    }
                }
            }

        }

        private void imgAddPeer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Closed handler is attached after Show, and it runs when the picker closes. On an
            // OK result, members not already in the list are added; Contains uses Member's
            // equality.
            var win = new WinPickPeerDialog();
            win.Show();
            win.Closed += (object other, EventArgs t) =>
            {
                if (win.DialogResult.HasValue && win.DialogResult.Value)
                {
                    foreach (Member m in win.Value)
                    {
                        if (!_currentPeerList.Contains(m))
                            _currentPeerList.Add(m);
                    }
                }
            };
        }

        private void imgDelPeer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The selection is copied before removing, for the same reason as in
            // hybRemoveTaskItem_Click.
            foreach (Member m in lstPeerList.SelectedItems.Cast<Member>().ToList())
            {
                _currentPeerList.Remove(m);
            }
        }
        private void imgClearPeer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _currentPeerList.Clear();
        }

        private void imgAddFile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // This is the Basic view's file picker. Here the merge happens directly in Closed,
            // against _currentFileList, with paths compared without regard to case. The window is
            // slightly taller and has no overlay brush.
            var dlg = new SyrirenOpenFileDialog();
            dlg.SelectMode = Syriren.Controls.OpenFileDialog.SelectMode.Custom;
            dlg.FileSizeProvider = this;
            var win = new SyrirenChildWindow();
            win.Content = dlg;
            win.Width = 820;
            win.Height = 500;
            win.OverlayBrush = null;
            win.Closed += (object sender2, EventArgs e2) =>
            {
                foreach (FileNode node in dlg.Files)
                {
                    bool repeat = false;
                    foreach (FileNode existNode in _currentFileList)
                    {
                        if (existNode.Info.Path.Equals(node.Info.Path, StringComparison.OrdinalIgnoreCase))
                        {
                            repeat = true;
                            break;
                        }
                    }
                    if (!repeat)
                        _currentFileList.Add(node);
                }
            };
            dlg.Close += (object sender3, EventArgs e3) =>
            {
                win.Close();
            };
            win.Title = Syriren.V2v.Resources.Strings.addFile;
            win.FontSize = 13.333;
            win.Show();
        }
        private void imgDelFile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The selection is copied before removing, because the bound list changes
            // SelectedItems.
            foreach (FileNode node in lstFile.SelectedItems.Cast<FileNode>().ToList())
            {
                _currentFileList.Remove(node);
            }
        }
        private void imgClearFile_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _currentFileList.Clear();
        }

        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            // Enter anywhere in the control submits and Escape closes. Any other key is marked
            // unhandled again so that it keeps bubbling.
            e.Handled = true;
            switch (e.Key)
            {
                case Key.Enter:
                    btnAddTask_Click(null, null);
                    break;
                case Key.Escape:
                    OnClose();
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }
    }
}
