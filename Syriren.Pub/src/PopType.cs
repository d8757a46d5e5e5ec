/*
 * Bit flags describing a pop-up window's buttons and behaviour, combined with |, plus Check to
 * test them; Default is 0x4861, the close, max, min, size-change and shortcut bits.
 */
namespace Syriren
{
    public class PopType
    {
        //上\左方的关闭按钮 包括最小化关闭按钮 支持组合
        public const int ButtonClose =0x00001;
        //进度条
        public const int ProgressBar = 0x00002;
        //Ok按钮（因为name中使用了button，所以无效）
        public const int ButtonOk = 0x00004;
        //Cancel按钮（因为name中使用了button，所以无效）
        public const int ButtonCancel = 0x0008;
        //持续时间锁定（无效）
        public const int Stay = 0x0010;
        //上\左方的最大化按钮
        public const int ButtonMax = 0x0020;
        //上\左方的最小化按钮 如果最小化被按下化为notify
        public const int ButtonMin = 0x0040;
        //前台（无效）
        public const int Block = 0x0080;
        //追加在同类型面板之前 如果不设定 追加在同类型面板之后    //弃用
        public const int Append = 0x0100;
        //同类型面板只存在一个
        public const int Alone = 0x0200;
        //左上角的标题可修改
        public const int Rename = 0x0400;
        //上方角的最大小化按钮是否可点击
        public const int SizeChangeButton = 0x0800;

        //无形态
        public const int None = 0x1000;
        //定义为服务。包括了弹出次序设定，大小变化按钮不可按，关闭按钮不显示，失去焦点自动关闭，
        public const int Service = 0x2000;
         //留空，将弹出消息面板
        public const int Silent = 0;
        //屏幕右下出现快捷方式
        public const int Shortcut = 0x4000;

         //默认的显示模式   //支持组合
        public const int Default =
                        ButtonClose |
                        ButtonMax |
                        ButtonMin |
                        SizeChangeButton |
                        Shortcut;
        //可拖动的窗口（窗口总可由标题栏拖动）：默认的显示模式
        public const int Drag = Default;



        /// <summary>
        /// True only when every bit of type is set in value: Check(Default, ButtonMax) is true,
        /// Check(Default, ButtonMax | ProgressBar) is false, and Check(x, Silent) is true for any x
        /// since Silent is 0.
        /// </summary>
        public static bool Check(int value,int type)
        {
            return (value & type) == type;
        }
    }
}
