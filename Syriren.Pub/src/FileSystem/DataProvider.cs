using System;
using System.Collections.Generic;
using Syriren;
using Syriren.StringWrapper;
using Syriren.Domain.Coree;
using Syriren.Resources.Lang;
using System.Threading;
using System.Text.RegularExpressions;

namespace Syriren.FileSystem
{
    public class DataProvider : IFileSystemDataProvider
    {
        public bool ShowCDROW { get; set; }
        public bool ShowNetShare { get; set; }
        public bool ShowLocalFile { get; set; }
        Syriren.Domain.Coree.ICoreEngine _coreEngine;
        public DataProvider(Syriren.Domain.Coree.ICoreEngine coreEngine)
        {
            _coreEngine = coreEngine;
            ShowCDROW = true;
            ShowNetShare = false;
            ShowLocalFile = true;
        }

        #region IFileSystemDataProvider 成员
        public void GetFiles(string folder, GetFilesCallback callback)
        {
            GetLocalFiles(folder, callback);
        }

        public void GetRoot(GetFilesCallback callback)
        {
            if (ShowLocalFile)
            {
                List<FileNode> FileList = new List<FileNode>();
                this.GetLocalRoot(FileList, this.ShowNetShare, () =>
                {
                    //3. 处理结果
                    List<FileNode> _fileList = new List<FileNode>();
                    foreach (FileNode e in FileList)
                    {
                        // The high 16 bits of Flag hold the drive type; type 5 is shown as CD-ROM
                        // below.
                        if ((!this.ShowCDROW) && e.Info.Flag >> 16 == FileFlag.DRIVE_CDROM) continue;
                        string typeString;
                        switch (e.Info.Flag >> 16)
                        {
                            // With network shares shown, remote drives keep their plain name.
                            case FileFlag.DRIVE_REMOTE: typeString = ShowNetShare ? null : Syriren.Resources.Lang.Strings.remoteDrive; break;
                            case FileFlag.DRIVE_FIXED: typeString = Syriren.Resources.Lang.Strings.fixDrive; break;
                            case FileFlag.DRIVE_REMOVABLE: typeString = Syriren.Resources.Lang.Strings.removableDrive; break;
                            case FileFlag.DRIVE_CDROM: typeString = Syriren.Resources.Lang.Strings.cdROM; break;
                            case FileFlag.DRIVE_RAMDISK: typeString = Syriren.Resources.Lang.Strings.ramDisk; break;
                            default: typeString = null; break;
                        }
                        // "%1" in the resource string is replaced by the upper-cased drive name.
                        if (typeString != null) e.Name = typeString.Replace("%1", e.Name.ToUpper());
                        _fileList.Add(e);
                    }

                    // Runs on the thread that completes enumeration, not on the UI thread.
                    callback(_fileList, true, null);
                });
            }
            else
            {
                // An empty list is reported as success with error code zero.
                callback(new List<FileNode>(),true,0U);
            }
        }
        #endregion

        /// <summary>
        /// 得到本地文件列表
        /// </summary>
        void GetLocalFiles(string FolderPath, GetFilesCallback callback)
        {
            // Without a signed-in user there is no core engine to list this machine's files (030 in the desktop).
            if (_coreEngine == null) { callback(new List<FileNode>(), false, null); return; }
            if (FolderPath == null) FolderPath = "";
            FolderPath = FolderPath.TrimEnd('\\');
            // An empty path enumerates the roots; otherwise any \\host\type\ prefix is stripped
            // and "\*" matches every entry.
            string path = string.IsNullOrEmpty(FolderPath) ? "" : GetPath(FolderPath) + @"\*";

            EnumFileArgs arg = new EnumFileArgs();
            arg.Match = path;
            arg.Completed += (d, e) =>
            {
                List<FileNode> FileList = new List<FileNode>();
                uint error = arg.Error;
                if (error == 0)
                {
                    foreach (KeyValuePair<string, ENUM_FOLDER_ATTR> s in arg.Files)
                    {
                        string fileName = s.Key;
                        UInt32 flag = s.Value.Attr;
                        if (fileName == "." || fileName == "..") continue;
                        // At the root, directories are marked as drives.
                        if ((flag & FileFlag.DIRECTORY) != 0 && path=="")
                        {
                            flag |= FileFlag.DRIVE;
                        }
                        if (!string.IsNullOrEmpty(FolderPath))
                        {
                            fileName = FolderPath + @"\" + fileName;
                        }


                        // Uses the text after the last backslash, or the whole string when there
                        // is none.
                        string name = fileName.Substring(fileName.LastIndexOf('\\') + 1);
                        FileNode item = new FileNode(name, fileName, s.Value.FileTime, flag, FileNodeType.LocalFile);
                        // Size is set only for files; folders keep the default.
                        if ((flag & FileFlag.DIRECTORY) == 0)
                        {
                            item.Info.BytesSize = s.Value.FileSize;
                            item.Size = Tools.ByteSizeToString(item.Info.BytesSize);
                        }
                        FileList.Add(item);
                    }
                    FileList.Sort();
                }
                // On error the list is empty and the nonzero code goes to the callback.
                callback(FileList, error == 0,error);
            };
            _coreEngine.Tools.EnumFileSystem(arg);
        }

        /// <summary>
        /// 得到本地根目录列表(有异步)
        /// </summary>
        private void GetLocalRoot(List<FileNode> rootList, bool ShowNetShare, Action callback)
        {
            // Enumeration is started from the thread pool, so the callbacks run off the UI thread.
            System.Threading.ThreadPool.QueueUserWorkItem(d =>
            {
                this.GetLocalFiles(null, (FileList, Success, obj) =>
                {
                    for (int i = 0; i < FileList.Count; i++)
                    {
                        UInt32 type = FileList[i].Info.Flag >> 16;
                        // Remote drives (type 4) are dropped when network shares are shown, and
                        // kept otherwise.
                        if (type != FileFlag.DRIVE_REMOTE || !ShowNetShare)
                        {
                            rootList.Add(FileList[i]);
                        }
                    }
                    if (callback != null) callback();
                });
            });
        }

        /// <summary>
        /// 处理路径
        /// \\host(\type)?(\path)?
        /// </summary>
        public static bool GetHostTypeAndPath(string str, out string host, out string type, out string path)
        {
            path = host = type = null;
            // Group 1 is host, group 2 is an optional "\type", group 3 is an optional "\path"
            // without wildcard characters.
            string re = @"\\\\([^\\]*)(\\[^\\]*)?(\\[^*?<>]*)?";
            // The trailing backslash is removed first so "\\host\" yields host only, not an empty
            // type. Example: "\\srv\c\dir" gives srv, c, dir.
            var m = Regex.Match(str.TrimEnd('\\'), re);//带\的是host;必须去掉最后面的\
            if (m.Success)
            {
                host = m.Groups[1].ToString();
                type = m.Groups[2].ToString();
                path = m.Groups[3].ToString();
                // Groups that did not match give empty strings, never null.
                if (type.StartsWith("\\")) type = type.Substring(1);
                if (path.StartsWith("\\")) path = path.Substring(1);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 取得路径
        /// \\host(\type)?(\path)?
        /// </summary>
        public static string GetPath(string str)
        {
            string host, type, path;
            bool b = GetHostTypeAndPath(str, out host, out type, out path);
            if (b) return path;
            // Strings not starting with "\\" are returned unchanged.
            return str;
        }

    }
}
