using System.Windows;
using System.Windows.Controls;

namespace Syriren.Window
{
    /// <summary>
    /// What the task bars (the older PopTask; 002's TaskManager) read on a window: the header's mouse
    /// helper, which it disables while the window is inactive, and the active flag, which is the
    /// window's WindowStatus.
    /// </summary>
    public partial class Pop
    {
        /// <summary>The header's drag/double-click helper, made in Create.</summary>
        public MouseEventHelper Mousehelper;

        /// <summary>The desktop's window container; the message pops (Syriren.Pop) show in it too.</summary>
        public static void SetPopsWin(Grid win)
        {
            PopsContainer = win;
            Syriren.Pop.SetPopsWin(win);
        }

        /// <summary>The desktop's form: a window with its basic info (name, title, icon, position), flags, parent
        /// window or page, and look, shown at once.</summary>
        public Pop(PopBasicInfo info, int type, object parent, ITemplate template, FrameworkElement page)
            : this(page)
        {
            Base = info;
            SetName(info.Name, info.Title, info.Icon);
            SetType(type);
            if (parent != null) SetParent(parent);
            SetTemplate(template);
            Show();
        }

        public Pop(PopBasicInfo info, FrameworkElement page)
            : this(info, 0, null, null, page)
        {
        }

        public bool IsActive
        {
            get { return Base != null && Base.Status == WindowStatus.IsActive; }
            set { if (Base != null) Base.Status = value ? WindowStatus.IsActive : WindowStatus.IsNoActive; }
        }
    }
}
