/*
 * Wraps a domain task attribute as a bindable view model. The constructor copies name, priority,
 * enabled flag and schedule from the domain object and builds one TaskItem for each file entry
 * whose value is not null. Most setters raise PropertyChanged only when the new value differs from
 * the stored one. Update takes values from another Task with the same index, and
 * ResetTransferState clears the transfer figures. Depending on its flag, ResetTransferState either
 * keeps the file list or rebuilds it from the stored domain object.
 */
using System.ComponentModel;
using Syriren.StringWrapper;
using System.Collections.ObjectModel;
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Syriren.V2v.FileTask
{
    public class Task : INotifyPropertyChanged
    {
        private string _name;
        public string Name
        {
            get { return _name; }
            set
            {
                // The != test on strings compares text, so assigning an equal string raises no
                // event; the same guard pattern repeats in the other notifying setters.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged("Name");
                }
            }
        }
        private bool _enabled;
        public bool Enabled
        {
            get { return _enabled; }
            set {
                if (_enabled !=value)
                {
                    _enabled = value;
                    OnPropertyChanged("Enabled");
                }
            }
        }
        private bool _isPaused;
        public bool IsPaused
        {
            get { return _isPaused; }
            set
            {
                if (_isPaused != value)
                {
                    _isPaused = value;
                    OnPropertyChanged("IsPaused");
                }
            }
        }
        private int _priority;
        public int Priority
        {
            get { return _priority; }
            set
            {
                if (_priority != value)
                {
                    _priority = value;
                    OnPropertyChanged("Priority");
                }
            }
        }
        /// <summary>
        /// Index is stored without notification; Update asserts that both tasks share it, so it
        /// works as the task's identity rather than as a display value.
        /// </summary>
        private uint _index;
        public uint Index
        {
            get { return _index; }
            set { _index = value; }
        }
        private ScheduleTime _schedule;
        public ScheduleTime Schedule
        {
            get { return _schedule; }
            set
            {
                if (_schedule != value)
                {
                    _schedule = value;
                    OnPropertyChanged("Schedule");
                }
            }
        }
        private string _status;
        public string Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged("Status");
                }
            }
        }
        /// <summary>
        /// Only the numeric value is stored here, and no event is raised; bindings see schedule
        /// state only through the ScheduleStatus string.
        /// </summary>
        private ushort _schStatus;
        internal ushort InternalScheduleStatus
        {
            get { return _schStatus; }
            set
            {

                _schStatus = value;
            }
        }
        private string _scheduleStatus;
        public string ScheduleStatus
        {
            get { return _scheduleStatus; }
            set
            {
                if (_scheduleStatus != value)
                {
                    _scheduleStatus = value;
                    OnPropertyChanged("ScheduleStatus");
                }
            }
        }
        


        private ObservableCollection<TaskItem> _fileItems;
        public ObservableCollection<TaskItem> FileItems
        {
            get { return _fileItems; }
            set
            {
                if (_fileItems != value)
                {
                    _fileItems = value;
                    OnPropertyChanged("FileItems");
                }
            }
        }

        private ProgressString _progress;
        public ProgressString Progress
        {
            get { return _progress; }
            set
            {
                if (_progress != value)
                {
                    _progress = value;
                    OnPropertyChanged("Progress");
                }
            }
        }

        private SizeString _speed;
        public SizeString Speed
        {
            get { return _speed; }
            set
            {
                if (_speed != value)
                {
                    _speed = value;
                    OnPropertyChanged("Speed");
                }
            }
        }

        /// <summary>
        /// Name, Priority and Enabled are set through their setters, but no listener can be
        /// attached yet, so those events reach nobody during construction.
        /// </summary>
        public Task(Syriren.Domain.V2v2.TaskAttribute internalTask, uint index)
        {
            _internalTask = internalTask;
            Index = index;
            Schedule = new ScheduleTime(internalTask.Schedule);
            Name = internalTask.NickName;
            Priority = internalTask.Priority;
            Enabled = internalTask.Enabled;
            // Starting from the Empty wrappers gives bindings non-null values before any transfer
            // data arrives.
            Progress = ProgressString.Empty;
            Speed = SizeString.Empty;
            // Schedule must already be built above, because the days are cleared on that new
            // ScheduleTime rather than on the domain object's schedule field.
            if (internalTask.RunOnce)
            {
                Schedule.Days.Clear();
            }
           
            FileItems = new ObservableCollection<TaskItem>();
            // Entries are keyed by file path; the value carries the folder flag and the peer list
            // handed to TaskItem.
            foreach (KeyValuePair<string, Syriren.Domain.V2v2.TASK_FILE_PEER_ATTR> attr in internalTask.FilesPeers)
            {
                if (attr.Value != null)
                {//有可能为空
                    TaskItem item = new TaskItem(attr.Key, attr.Value.IsFolder, attr.Value.Peers);
                    FileItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Returns the same reference this Task holds; after Update it is the object taken from the
        /// other task.
        /// </summary>
        public Syriren.Domain.V2v2.TaskAttribute GetTaskAttribute()
        {
            return _internalTask;
        }

        /// <summary>
        /// Set by the constructor and replaced by Update; ResetTransferState(false) rebuilds
        /// FileItems from whatever object this holds at that moment.
        /// </summary>
        private Syriren.Domain.V2v2.TaskAttribute _internalTask;
        private void OnPropertyChanged(string name)
        {
            // Checking for subscribers avoids invoking a null delegate when nothing is bound.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion


        #region Methods

        /// <summary>
        /// Copies identity-level data only: Status, Progress, Speed, ScheduleStatus and IsPaused
        /// are left alone, so live transfer display survives a refresh. Debug.Assert is only
        /// checked in debug builds.
        /// </summary>
        public void Update( Task newTask)
        {
            Debug.Assert(Index == newTask.Index);
            Name = newTask.Name;
            Enabled = newTask.Enabled;
            Priority = newTask.Priority;
            Schedule = newTask.Schedule;
            this._internalTask = newTask._internalTask;
            // Both Task objects now reference one collection instance, so later changes to its
            // items show through either.
            FileItems = newTask.FileItems;
        }

        /// <summary>
        /// Progress, Speed and ScheduleStatus are cleared in every case. With exceptProgress true,
        /// the file items stay, and only per-file speed and status plus per-peer speed are cleared,
        /// so per-file and per-peer progress remain. With false, every item is rebuilt, returning
        /// all per-file and per-peer values to their starting state.
        /// </summary>
        public void ResetTransferState(bool exceptProgress)
        {
            
            this.Progress = new ProgressString(string.Empty);
            this.Speed = new SizeString(string.Empty);
            this.ScheduleStatus = string.Empty;
            if (exceptProgress)
            {
               
                 
                this.Speed = SizeString.Empty;
                foreach (TaskItem file in FileItems)
                {
                    file.Speed = SizeString.Empty;
                    file.Status = string.Empty;
                    foreach (FilePeerInfo peer in file.Peers)
                    {
                        peer.Speed = SizeString.Empty;
                    }

                }
   
            }
            else
            {
                // Assigning a new collection raises a FileItems change, so bound lists switch to
                // the rebuilt items; the old TaskItem objects are dropped.
                FileItems = new ObservableCollection<TaskItem>();
                foreach (KeyValuePair<string, Syriren.Domain.V2v2.TASK_FILE_PEER_ATTR> attr in _internalTask.FilesPeers)
                {
                    if (attr.Value != null)
                    {//有可能为空
                        TaskItem item = new TaskItem(attr.Key, attr.Value.IsFolder, attr.Value.Peers);
                        FileItems.Add(item);
                    }
                }
            }
        }
        #endregion
    }
}
