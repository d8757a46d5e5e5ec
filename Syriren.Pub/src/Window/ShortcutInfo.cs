/*
 * Describes one shortcut entry; only Name adds logic, normalizing its prefix.
 */
namespace Syriren.Window
{

    public class ShortcutInfo
    {
        string _name;
        public string Name
        {
            get { return _name; }
            // "Mail" becomes "Shortcut_Mail", while "Shortcut_Mail" is kept, so the prefix never
            // doubles; null throws.
            set { _name = value.IndexOf("Shortcut_") == 0 ? value : "Shortcut_" + value; }
        }
        public string Icon { get; set; }
        public string AppName { get; set; }
        public string Tip { get; set; }
        public string StartDll { get; set; }
        public string StartPage { get; set; }
        public object[] AppParms { get; set; }
        public string Title { get; set; }
        public bool Active { get; set; }
        public int Index { get; set; }
    }
}
