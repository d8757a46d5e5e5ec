/*
 * Holds the display state of one received file and raises PropertyChanged when its name, progress,
 * tooltip or size changes. The constructor fills it from a receive callback: the full path, the
 * last path segment as the name, zero progress, and a tooltip with receive time and sender.
 */
using System;
using System.ComponentModel;
using Syriren.Domain.V2v.Tcp;
using Syriren.Net;
using Syriren.Domain.V2v2;
using Syriren.V2v.SelfControl;

namespace Syriren.V2v.SendRecvFile
{
    public class FileTransInfo : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writing these public fields directly skips the change notification that the matching
        /// properties raise.
        /// </summary>
        public string _name;
        public double _progress;    //进度百分比

        public string _toolTip;

        public string _size;

        public string path { get; set; }


        public string name
        {
            get { return _name; }
            set
            {
                _name = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("name"));
            }
        }

        public double progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("progress"));
            }
        }

        public string toolTip
        {
            get { return _toolTip; }
            set
            {
                _toolTip = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("toolTip"));
            }
        }

        public string size
        {
            get { return _size; }
            set
            {
                // Size takes effect only while it is still null, so later values are ignored. The
                // first value also appends a size line to the tooltip, which raises toolTip's
                // change event before size's.
                if (_size == null)
                {
                    _size = value;
                    this.toolTip += "\n大小: " + value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("size"));
                }
            }
        }

        public FileTransInfo(RECV_FILE_CALLBACK recvFile)
        {
            path = recvFile.fileName;
            // For "dir\a.txt" the split yields "dir" and "a.txt", and "a.txt" becomes the name. A
            // path with no backslash is used whole.
            string[] a = recvFile.fileName.Split('\\');
            this.name = a[a.Length - 1];
            this.progress = 0.00;

            this.toolTip = String.Format("接收时间: {0}\n发送者: {1}",
                UtilClass.v2vTimeToString(recvFile.initTime), IPAddress.toString(recvFile.peerIp));
        }
    }
}
