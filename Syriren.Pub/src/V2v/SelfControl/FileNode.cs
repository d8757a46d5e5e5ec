namespace Syriren.V2v.SelfControl
{
    using Syriren;
    using System;
    using System.ComponentModel;

    public class FileNode : IComparable, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; set; }

        public FileNodeInfo Info { get; set; }

        public bool IsDirectory { get; private set; }

        private string _size;
        public string Size
        {
            get
            {
                return this._size;
            }
            set
            {
                if (this._size != value)
                {
                    this._size = value;
                    // Reads the current Name, so Name must be set before Size or the tooltip keeps
                    // the old name.
                    this.ToolTip = string.Format("名称: {0}\n大小: {1}", this.Name, this.Size);
                }
            }
        }

        private string _toolTip;
        public string ToolTip
        {
            get
            {
                return this._toolTip;
            }
            set
            {
                // PropertyChanged fires only when the text differs; Name and Size raise no
                // notification themselves, only this tooltip built from them.
                if (this._toolTip != value)
                {
                    this._toolTip = value;
                    if (this.PropertyChanged != null)
                        this.PropertyChanged(this, new PropertyChangedEventArgs("ToolTip"));
                }
            }
        }

        #region Constructors

        public FileNode()
        {
            // Info is created here so the chained constructors can fill its fields.
            this.Info = new FileNodeInfo();
        }

        public FileNode(string name, string path, uint flag)
            : this(name, path, flag, FileNodeType.LocalFile)
        { }

        public FileNode(string name, string path, uint flag, FileNodeType type)
            : this()
        {
            this.Info.Path = path;
            this.Info.Flag = flag;
            this.Info.Type = type;
            this.Name = name;
            this.IsDirectory = isFolder(flag);
            // Folders show only the name; files start with an empty size line until Size is
            // assigned.
            if (this.IsDirectory)
            {
                this.ToolTip = string.Format("名称: {0}", name);
            }
            else
            {
                this.ToolTip = string.Format("名称: {0}\n大小: {1}", name, "");
            }
        }

        #endregion

        private static bool isFolder(uint flag)
        {
            return (flag & FileFlag.DIRECTORY) != 0;
        }

        private static bool isDrive(uint flag)
        {
            return (flag & FileFlag.DRIVE) != 0;
        }

        #region IComparable 成员

        public int CompareTo(object obj)
        {
            uint x = this.Info.Flag;
            uint y = (obj as FileNode).Info.Flag;

            int ix, iy;
            // Rank by flag: drives 0, folders 1, files 2. A flag carrying both the drive and
            // directory bits ranks as a drive.
            ix = isDrive(x) ? 0 : (isFolder(x) ? 1 : 2);
            iy = isDrive(y) ? 0 : (isFolder(y) ? 1 : 2);

            // Equal ranks fall back to culture-sensitive name order; otherwise the rank difference
            // puts drives before folders before files.
            if (ix == iy)
            {
                return this.Name.CompareTo((obj as FileNode).Name);
            }
            else
            {
                return ix - iy;
            }
        }

        #endregion
    }

    public class FileNodeInfo
    {
        public string Path { get; set; }
        public uint Flag { get; set; }
        public FileNodeType Type { get; set; }
    }
}
