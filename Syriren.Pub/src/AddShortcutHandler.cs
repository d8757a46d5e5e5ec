using Syriren.Window;

namespace Syriren
{
//首次启动时 调用

    public delegate ShortcutInfo AddShortcutHandler();
}
