/*
 * Models one user-facing log entry: its message text, its LogType, and an icon picked from the
 * type. The constructor maps four LogType values to relative png paths under /Resources/SC and
 * loads the chosen path into a BitmapImage that is stored as the entry's icon.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Syriren.Log
{
    public class UserLog
    {
        /// <summary>
        /// 图标url
        /// </summary>
        public ImageSource iconURL { get; set; }

        /// <summary>
        /// 消息主体
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public LogType type { get; set; }
        public UserLog(string msg, LogType logtype)
        {
            this.msg = msg;
            this.type = logtype;
            // Starts empty, so a LogType not listed in the switch leaves url empty and still
            // builds an image from it.
            string url = "";
            switch (type)
            {
                case LogType.error:
                    url = "/Resources/SC/error.png";
                    break;
                case LogType.Event :
                    url = "/Resources/SC/event.png";
                    break;
                case LogType.warn :
                    url = "/Resources/SC/warn.png";
                    break;
                case LogType.message:
                    url = "/Resources/SC/info.png";
                    break;
            }
            // The image is created in the constructor, so each UserLog gets its own BitmapImage
            // instance.
            this.iconURL = new BitmapImage(new Uri(url,UriKind.Relative));
        }
    }
}
