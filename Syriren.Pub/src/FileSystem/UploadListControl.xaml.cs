using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Syriren.FileSystem
{
    /// <summary>
    /// 取数据出错的事件参数
    /// </summary>
    public class GetDataErrorEventArgs : EventArgs
    {
        /// <summary>
        /// 有问题的文件
        /// </summary>
        FileNode file;
        /// <summary>
        /// 展示异常的时候 顺便重试    需要带着这个object
        /// </summary>
        object state;

        /// <summary>
        /// 有问题的文件
        /// </summary>
        public FileNode File
        {
            // The file and state are passed back untouched, so a handler can retry with the same
            // state.
            get { return file; }
            set { file = value; }
        }
        /// <summary>
        /// 展示异常的时候 顺便重试    需要带着这个object
        /// </summary>
        public object State
        {
            get { return state; }
            set { state = value; }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="file"></param>
        /// <param name="state"></param>
        public GetDataErrorEventArgs(FileNode file, object state)
        {
            this.File = file;
            this.State = state;
        }
    }
}
