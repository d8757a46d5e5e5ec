/*
 * Event arguments that carry one FileNode, set by the constructor and exposed as File.
 */
using System;
using System.IO;

namespace Syriren.V2v.SelfControl
{
    public class GetDataErrorEventArgs : EventArgs
    {
        public FileNode File { get; set; }

        public GetDataErrorEventArgs(FileNode file)
        {
            this.File = file;
        }
    }
}
