/*
 * Asynchronous file-system listing: results arrive through GetFilesCallback with the file list and
 * a success flag.
 */
using System.Collections.Generic;
namespace Syriren.V2v.SelfControl
{
    public interface IFileSystemDataProvider
    {
        void GetFiles(string folder, GetFilesCallback callback);

        void GetRoot(GetFilesCallback callback);
    }

    public delegate void GetFilesCallback(List<FileNode> FileList, bool Success);
}
