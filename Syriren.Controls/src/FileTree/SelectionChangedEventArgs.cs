/*
 * Carries the newly selected FileNode to SelectionChanged handlers; the value given to the
 * constructor is stored as NewValue, and its public setter lets it be replaced later.
 */
using System;
using Syriren.FileSystem;

namespace Syriren.Controls.FileTree
{
    public class SelectionChangedEventArgs : EventArgs
    {
        private FileNode _value;
        /// <summary>
        /// 最新的选项
        /// </summary>
        public FileNode NewValue
        {
            get { return _value; }
            set { _value = value; }
        }

        public SelectionChangedEventArgs(FileNode value)
        {
            this.NewValue = value;
        }
    }
}
