/*
 * Describes a pop-up window for the host: its title, icon, name and numeric type, plus callbacks
 * for adding a shortcut, closing, gaining focus and losing focus.
 */
using System;
using System.Windows.Controls;

namespace Syriren

{
    public class WindowInfo
    {
       public string Title { get; set; }
       public object Icon { get; set; }
       public string PopName { get; set; }
       public int Type { get; set; }
        public ToolTip Tip;//tip in the dock bar
        /// <summary>
        /// Neither constructor sets the callback fields, so they stay null until assigned.
        /// </summary>
        public AddShortcutHandler AddShortcut;
        public EventHandler<Syriren.Window.PopCloseEventArgs> OnClose;
        public Action OnFocus;
        public Action OnBlur;
        public WindowInfo(string title, object icon,string name,int type)
        {
            Title=title;
            Icon = icon;
            PopName = name;
            Type = type;
        }

        public WindowInfo()
        {
        }
    }
}
