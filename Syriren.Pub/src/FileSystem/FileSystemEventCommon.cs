/*
 * Declares three delegates: one takes a FileNode list with a success flag and caller state, one
 * takes a UInt64 size, and one handles data errors.
 */
using System;
using System.Collections.Generic;

namespace Syriren.FileSystem
{
    public delegate void GetFilesCallback(List<FileNode> FileList, bool Success, object state);
    public delegate void GetFileSizeCallBack(UInt64 size);
    public delegate void GetDataErrorEventHandler(object sender, GetDataErrorEventArgs e);
}
