using System;
using System.Windows.Threading;

namespace Syriren
{
    /// <summary>
    /// 类记录字符与相应 resource Key的信息
    /// </summary>
    public class DesktopMessage
    {


        /// <summary>
        /// 显示类型
        /// </summary>
        public enum ShowType
        {
            //仅靠用户自己点击按钮取消
            Stay,
            //多显示几个瞬间 没实现
            Flash,
            //仅靠设置的时间 没实现
            Timeout
        }
        string Content;
        string Icon;
        ShowType Type;
        
        //将被改变
        int Time;

       

    }
    }
