/*
 * Models an entry in a file list, local or from a browser, as a bindable node. FileNode holds
 * display data (name, url, size, time) and a FileNodeInfo with the path, flag bits, type and
 * images. The flag decides whether the node is a folder and where it sorts. Each change to Name,
 * Url or Size rebuilds the tooltip from localized format strings, and the node re-raises changes
 * to the info's icon or thumbnail as a change of Info. CompareTo orders drives first, then
 * folders, then files, with names breaking ties.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using Syriren.StringWrapper;
using Syriren.Resources.Lang;

namespace Syriren.FileSystem
{
    /// <summary>
    /// Raises PropertyChanged only for Icon and Thumbnail, and only when the new reference differs;
    /// Path, Flag, Type and BytesSize are plain auto-properties that notify nobody.
    /// </summary>
    public class FileNodeInfo : INotifyPropertyChanged
    {
        private BitmapImage _icon;
        private BitmapImage _thumbnail;
        public String Path { get; set;  }
        public uint Flag { get; set; }
        public FileNodeType Type { get; set; }
        public ulong BytesSize { get; set; }

        public BitmapImage Icon
        {
            get { return _icon; }
            set
            {
                if (_icon != value)
                {
                    _icon = value;
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Icon"));
                }
            }
        }

        public BitmapImage Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                if (_thumbnail != value)
                {
                    _thumbnail = value;
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Thumbnail"));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    public class FileNode : IComparable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private String _name;
        private String _url;
        private SizeString _size;
        private String _toolTip;
        private FileNodeInfo _info;
        private Boolean _isDirectory;
        private DateTime? _time;

        public String Name
        {
            get { return _name; }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Name"));

                    UpdateToolTip();
                }
            }
        }

        public String Url
        {
            get { return _url; }
            set
            {
                if (_url != value)
                {
                    _url = value;
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Url"));
                    
                    UpdateToolTip();
                }
            }
        }

        public FileNodeInfo Info
        {
            get { return _info; }
            private set { _info = value; }
        }

        public Boolean IsDirectory
        {
            get { return _isDirectory; }
            private set { _isDirectory = value; }
        }

        /// <summary>
        /// Rebuilds the tooltip but raises no PropertyChanged for Size itself; only the resulting
        /// ToolTip change is reported.
        /// </summary>
        public SizeString Size {
            get { return _size; }
            set {
                if (_size != value)
                {
                    _size = value;
                    UpdateToolTip();
                }
            }
        }

        public String ToolTip
        {
            get { return _toolTip; }
            set
            {
                if (_toolTip != value)
                {
                    _toolTip = value;
                    if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("ToolTip"));
                }
            }
        }

        /// <summary>
        /// Setting Time alone does not rebuild the tooltip; a new time shows up only after Name,
        /// Url or Size next changes.
        /// </summary>
        public DateTime? Time {
            get { return _time; }
            set { _time = value; }
        }

        /// <summary>
        /// Gives bindings a path to the node object itself.
        /// </summary>
        public FileNode Self
        {
            get { return this; }
        }

        public FileNode()
        {
            Info = new FileNodeInfo();
            // Hooking here makes every node forward Icon and Thumbnail changes of its own info,
            // reported under the single name "Info".
            Info.PropertyChanged += new PropertyChangedEventHandler(Info_PropertyChanged);
        }

        private void Info_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("Info"));
        }

        public FileNode(String name, String path, Int64 time, uint flag)
            : this(name, path, time, flag, FileNodeType.LocalFile)
        {
        }

        /// <summary>
        /// A local node with no time (as the V2v.SelfControl copy has it).
        /// </summary>
        public FileNode(String name, String path, uint flag)
            : this(name, path, flag, FileNodeType.LocalFile)
        {
        }

        /// <summary>
        /// Passes time 0, which the main constructor reads as "no time", so Time stays null.
        /// </summary>
        public FileNode(String name, String path, uint flag, FileNodeType type)
            : this(name, path, 0, flag, type)
        {
        }

        public FileNode(String name, String path, Int64 time, uint flag, FileNodeType type)
            : this()
        {
            Info.Path = path;
            Info.Flag = flag;
            Info.Type = type;

            // The Name setter already builds a tooltip, but IsDirectory is still false and Time
            // unset at that point, so the tooltip is rebuilt at the end once both are known.
            Name = name;
            // DateTime.FromFileTime reads a Windows file time and returns local time; 0 is
            // reserved here to mean no time.
            if (time != 0) Time = DateTime.FromFileTime(time);
            IsDirectory = isFolder(flag);
            UpdateToolTip();
        }

        /// <summary>
        /// Picks one of four formats by directory or file and by whether Url is set; a set Url
        /// takes the place of the time in the text. Resource strings hold a literal backslash-n,
        /// which Replace turns into a real line break.
        /// </summary>
        private void UpdateToolTip()
        {
            String TipFormat;
            if (IsDirectory)
            {
                // Case dir
                if (Url == null)
                {
                    // A directory with neither Url nor time uses the single-argument name format.
                    if (Time == null) ToolTip = String.Format(Strings.nameTip1, Name);
                    else
                    {
                        TipFormat = Strings.nameTime1.Replace("\\n", "\n");
                        ToolTip = String.Format(TipFormat, Name, Time.ToString());
                    }
                }
                // Case dir from browser
                else
                {
                    TipFormat = Strings.nameUrlTip.Replace("\\n", "\n");
                    ToolTip = String.Format(TipFormat, Name, Url);
                }
            }
            else
            {
                // Case file
                if (Url == null)
                {
                    TipFormat = Strings.nameSizeTip1.Replace("\\n", "\n");
                    // For a file with no time, ToString on an empty nullable gives an empty
                    // string, so the format still receives three arguments.
                    ToolTip = String.Format(TipFormat, Name, Size, Time.ToString());
                }
                // Case file from browser
                else
                {
                    TipFormat = Strings.nameSizeUrlTip.Replace("\\n", "\n");
                    ToolTip = String.Format(TipFormat, Name, Size, Url);
                }
            }
        }

        /// <summary>
        /// Tests only the DIRECTORY bit; any other bits set alongside it are ignored.
        /// </summary>
        private static bool isFolder(uint flag)
        {
            return (flag & FileFlag.DIRECTORY) != 0;
        }

        private static bool isDrive(uint flag)
        {
            return (flag & FileFlag.DRIVE) != 0;
        }
        
        /// <summary>
        /// Ranks each side 0 for drive, 1 for folder, 2 for anything else, and drive wins when both
        /// bits are set. Example: drive against file gives 0 - 2 = -2, so the drive sorts first.
        /// Equal ranks fall back to String.CompareTo on the names, which is culture-sensitive.
        /// </summary>
        public int CompareTo(object obj)
        {
            // Determine that the object is Drive or Directory or else
            Int32 left;
            Int32 right;
            uint leftFlag = Info.Flag;
            // If obj is not a FileNode, the as cast yields null and reading Info throws
            // NullReferenceException.
            uint rightFlag = ((obj as FileNode).Info as FileNodeInfo).Flag;

            if (isDrive(leftFlag)) left = 0;
            else if (isFolder(leftFlag)) left = 1;
            else left = 2;

            if (isDrive(rightFlag)) right = 0;
            else if (isFolder(rightFlag)) right = 1;
            else right = 2;

            // if equal of three types, then compare names
            if (left == right)
            {
                return this.Name.CompareTo((obj as FileNode).Name);
            }
            else
            {
                return left - right;
            }
        }
    }
}
