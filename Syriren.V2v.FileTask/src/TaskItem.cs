/*
 * Provides per-file and per-peer view models for a transfer task. TaskItem holds a path, a folder
 * flag and display values for size, progress, speed and status, plus a list of FilePeerInfo. Its
 * three constructors take peers as address strings, as numeric addresses or as Member objects; the
 * first two look each one up in User.Current.Members. FilePeerInfo wraps one Member with its own
 * completed size, progress, speed and status. The notifying setters in both classes raise
 * PropertyChanged only when the value changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Syriren.StringWrapper;
using Syriren.V2v.AccessPeer;

namespace Syriren.V2v.FileTask
{
    public class TaskItem : INotifyPropertyChanged
    {
        /// <summary>
        /// 获取文件名称 
        /// </summary>
        public string Name
        {
            get
            {
                // Takes the text after the last backslash, e.g. "C:\data\a.txt" gives "a.txt";
                // with no backslash LastIndexOf returns -1, so the whole path is returned. The
                // value is computed on each read and FilePath raises no event, so bindings are not
                // told when it changes.
                return FilePath.Substring(FilePath.LastIndexOf("\\") + 1);
            }

        }

        private SizeString _size;
        public SizeString Size
        {
            get { return _size; }
            set
            {
                if (_size != value)
                {
                    _size = value;
                    OnPropertyChanged("Size");
                }
            }
        }

        /// <summary>
        /// A plain List raises no events of its own, so peers added later go unseen by bindings;
        /// only replacing the whole list raises "Peers".
        /// </summary>
        private List<FilePeerInfo> _peers;
        public List<FilePeerInfo> Peers
        {
            get { return _peers; }
            set
            {
                if (_peers != value)
                {
                    _peers = value;
                    OnPropertyChanged("Peers");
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

        public bool IsFolder
        {
            get { return _isFolder; }
            set { _isFolder = value; }
        }

        public string FilePath
        {
            get { return  _filePath; }
            set { _filePath = value; }
        }


        /// <summary>
        /// Each address string is used directly as the key into User.Current.Members.
        /// </summary>
        public TaskItem(string file, bool isFolder , List<string> peers)
        {
            this.FilePath = file;
            IsFolder = isFolder;
            Peers = new List<FilePeerInfo>();
            Progress = ProgressString.Empty;
            Speed = SizeString.Empty;
            Size = SizeString.Empty;
            foreach (string addr in peers)
            {
                Peers.Add( new FilePeerInfo(User.Current.Members[addr]));

            }
            
        }

        /// <summary>
        /// Each numeric address is first turned into a string by Syriren.Net.IPAddress.toString, so
        /// the members collection must be keyed by that string form for the lookup to work.
        /// </summary>
        public TaskItem(string file, bool isFolder, List<uint> peers)
        {
            this.FilePath = file;
            IsFolder = isFolder;
            Peers = new List<FilePeerInfo>();
            Progress = ProgressString.Empty;
            Speed = SizeString.Empty;
            Size = SizeString.Empty;
            foreach (uint addr in peers)
            {
                Peers.Add(new FilePeerInfo(User.Current.Members[Syriren.Net.IPAddress.toString(addr)]));

            }
        }

        /// <summary>
        /// Members are wrapped as given, with no lookup in the current user's member list.
        /// </summary>
        public TaskItem(string file, bool isFolder, IEnumerable<Member> peers)
        {
            FilePath = file;
            IsFolder = isFolder;
            Peers = new List<FilePeerInfo>();
            Progress = ProgressString.Empty;
            Speed = SizeString.Empty;
            Size = SizeString.Empty;

            foreach (Member m in peers)
            {
                Peers.Add( new FilePeerInfo(m));
            }
        }
        /// <summary>
        /// These initializers run before any constructor body, which then overwrites both values.
        /// </summary>
        bool _isFolder = false;
        string _filePath = string.Empty;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #region INotifyPropertyChanged Members
        
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }

    /// <summary>
    /// Holds transfer figures for one peer of one file; Task.ResetTransferState clears its Speed
    /// when it keeps the existing items.
    /// </summary>
    public class FilePeerInfo : INotifyPropertyChanged
    {
        #region
        /// <summary>
        /// Set once by the constructor and raises no notification.
        /// </summary>
        private Member _peer;
        public Member Peer
        {
            get { return _peer; }
            set { _peer = value; }
        }

        /// <summary>
        /// The field is public, so writing it directly skips the change event that the property
        /// raises.
        /// </summary>
        public SizeString _completedSize;
        public SizeString CompletedSize
        {
            get { return _completedSize; }
            set
            {
                if (_completedSize != value)
                {
                    _completedSize = value;
                    OnPropertyChanged("CompletedSize");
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
        /// Status is not set here and stays null until first assigned.
        /// </summary>
        public FilePeerInfo(Member peer )
        {
            Peer = peer;
            CompletedSize = SizeString.Empty;
            Speed = SizeString.Empty;
            Progress = ProgressString.Empty;
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion


        #endregion

    }

    
 
   
}
