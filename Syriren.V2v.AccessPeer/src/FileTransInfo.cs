/*
 * Holds the display state of one file transfer so UI bindings can follow it, raising
 * PropertyChanged as its properties change. The constructor fills it from a transfer session
 * index: it resolves the peer and local addresses to member names, falling back to the IP text,
 * and takes the file name from the last backslash-separated part of the path. Size can be set
 * once, and that first value is also appended to the tooltip. Two instances are equal when path
 * and peer match ignoring case and the transfer type is the same.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using Syriren.V2v.Resources;
using System.ComponentModel;
using Syriren.Domain.V2v2;
using Syriren.Net;
using Syriren.Domain.Coree;

namespace Syriren.V2v.AccessPeer
{
    using System.Windows;
    using System.Windows.Threading;
    using System.Windows.Shapes;
    using Syriren.Log;

    public class FileTransInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Name, Progress, ToolTip and Size are public fields, so writing them directly skips
        /// PropertyChanged; the properties below raise it.
        /// </summary>
        public string _name;
        public string _progress;
        private double _progressN;
        public string _toolTip;
        private bool _isStarted;
        private bool _isCompleted;
        private bool _hasError;
        private string _peer;
        private TransferType _type;
        private bool _isPaused;
        private string _path;
        public string _size;
        private string _peerPath;
        private string _selfIP;
        private string _speed;
        private string _testValue;
        private uint _taskIndex;
        private uint _sendSessIndex;
        /// <summary>
        /// The full session index is kept so pause, resume and stop calls can hand it back to the
        /// engine.
        /// </summary>
        private TRANS_SESSION_INDEX _sessionIndex;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call can't cause a null invocation.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Name, Progress and ToolTip raise PropertyChanged on every set, even when the value is
        /// unchanged.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChanged("Name"); }
        }

        public string Progress
        {
            get { return _progress; }
            set { _progress = value; OnPropertyChanged("Progress"); }
        }

        /// <summary>
        /// This setter and the ones like it raise PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public double ProgressN
        {
            get { return _progressN; }
            set 
            {
                if (_progressN != value)
                {
                    _progressN = value;
                    OnPropertyChanged("ProgressN");
                }
            }
        }

        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; OnPropertyChanged("ToolTip"); }
        }

        public bool IsStarted
        {
            get { return _isStarted; }
            set
            {
                if (_isStarted != value)
                {
                    _isStarted = value;
                    OnPropertyChanged("IsStarted");
                }
            }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
            set 
            {
                if (_isCompleted != value)
                {
                    _isCompleted = value;
                    OnPropertyChanged("IsCompleted");
                }
            }
        }

        public bool HasError
        {
            get { return _hasError; }
            set 
            {
                if (_hasError != value)
                {
                    _hasError = value;
                    OnPropertyChanged("HasError");
                }
            }
        }

        public string Peer
        {
            get { return _peer; }
            set 
            {
                if (_peer != value)
                {
                    _peer = value;
                    OnPropertyChanged("Peer");
                }
            }
        }

        public TransferType Type
        {
            get { return _type; }
            set 
            {
                if (_type != value)
                {
                    _type = value;
                    OnPropertyChanged("Type");
                }
            }
        }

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

        /// <summary>
        /// Path, PeerPath, TaskIndex, SendSessIndex and SessionIndex raise no notification, so
        /// bindings to them won't update after a change.
        /// </summary>
        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        public string Size
        {
            get
            {
                return _size;
            }
            set
            {
                // Only the first assignment while the field is null takes effect; later sets are
                // ignored, so the size line is added to the tooltip just once.
                if (_size == null)
                {
                    _size = value;
                    OnPropertyChanged("Size");

                    // Example: a tooltip "name\ntime\npeer" set to "10 MB" becomes
                    // "name\ntime\npeer\n" + fileSizeTip + " 10 MB".
                    this.ToolTip += "\n"
                        + Strings.fileSizeTip + " " + value;
                }
            }
        }

        public string PeerPath
        {
            get { return _peerPath; }
            set { _peerPath = value; }
        }

        public string SelfIP
        {
            get { return _selfIP; }
            set 
            {
                if (_selfIP != value)
                {
                    _selfIP = value;
                    OnPropertyChanged("SelfIP");
                }
            }
        }

        public string Speed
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

        public string TestValue
        {
            get { return _testValue; }
            set
            {
                if (_testValue != value)
                {
                    _testValue = value;
                    OnPropertyChanged("TestValue");
                }
            }
        }

        public uint TaskIndex
        {
            get { return _taskIndex; }
            set { _taskIndex = value; }
        }

        public uint SendSessIndex
        {
            get { return _sendSessIndex; }
            set { _sendSessIndex = value; }
        }

        internal TRANS_SESSION_INDEX SessionIndex
        {
            get { return _sessionIndex; }
            set { _sessionIndex = value; }
        }

        public FileTransInfo(TRANS_SESSION_INDEX index, TransferType type, string peerPath)
        {
            this.SessionIndex = index;
            this.SendSessIndex = index.sendSessIndex;
            this.Path = index.filePath;
            this.PeerPath = peerPath;

            // Any exception from the member lookup or the name conversion falls back to the plain
            // IP text.
            try
            {
                Member member = User.Current.Members[IPAddress.toString(index.peerIp)];
                this.Peer = Tools.GetMemberName(member);
            }
            catch
            {
                this.Peer = IPAddress.toString(index.peerIp);
            }
            try
            {
                Member member = User.Current.Members[IPAddress.toString(index.selfIp)];
                this.SelfIP = Tools.GetMemberName(member);
            }
            catch
            {
                this.SelfIP = IPAddress.toString(index.selfIp);
            }

            // Example: "C:\dl\movie.avi" gives "movie.avi"; a path with no backslash gives the
            // whole path as Name.
            string[] sa = this.Path.Split('\\');

            this.Name = sa[sa.Length - 1];
            this.Progress = Strings.init;
            // The field already defaults to false, so no change is raised here.
            this.IsCompleted = false;
            this.Type = type;
            // The resource text holds a literal backslash-n pair, which is turned into a real
            // newline before formatting; {0} is the name, {1} the current time, {2} the peer name.
            this.ToolTip = string.Format(Strings.fileTimeSenderTip.Replace("\\n", "\n"),
                this.Name, DateTime.Now.ToLongTimeString(), this.Peer);
        }

        public override bool Equals(object obj)
        {
            var info = obj as FileTransInfo;
            if (info == null) return false;

            // Peer holds the resolved display name, or the IP text when resolution failed, so the
            // same peer may compare differently depending on how it resolved.
            return this.Path.Equals(info.Path, StringComparison.CurrentCultureIgnoreCase) &&
                this.Peer.Equals(info.Peer, StringComparison.CurrentCultureIgnoreCase) &&
                this.Type == info.Type;
        }

        public override int GetHashCode()
        {
            // The hash comes from Path alone; Peer and Type do not affect it.
            return this.Path.GetHashCode();
        }
    }
}
