/*
 * IDesktop implementation with no effect: GetShortcut returns null, Exsited is always false, and
 * adding, removing, locking and unlocking do nothing.
 */
using Syriren.Window;

namespace Syriren
{
    public class FakeDesktop:IDesktop
    {
        #region IDesktop 成员

        public ShortcutInfo GetShortcut(string shortcutName)
        {
            return null;
        }

        public void AddOneShortcut(ShortcutInfo info)
        {
           
        }

        public void RemoveShortcuts(string name)
        {
           
        }

        public bool Exsited
        {
            get { return false; }
        }

        public void Lock(string msg)
        {

        }

        public void UnLock(string msg)
        {

        }
        #endregion
    }
}
