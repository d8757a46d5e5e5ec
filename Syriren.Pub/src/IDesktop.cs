using Syriren.Window;

namespace Syriren
{
    /// <summary>
    /// Desktop services for modules. FakeDesktop implements it with no effect.
    /// </summary>
    public interface IDesktop
    {
        /// <summary>
        /// 根据Name获得Shortcut信息
        /// </summary>
        /// <param name="shortcutName"></param>
        /// <returns></returns>
        ShortcutInfo GetShortcut(string shortcutName);
        
        /// <summary>
        /// 追加一个快捷方式
        /// </summary>
        /// <param name="info"></param>
        void AddOneShortcut(ShortcutInfo info);

        /// <summary>
        /// 删除模块相关的快捷方式
        /// </summary>
        /// <param name="moduleName"></param>
        void RemoveShortcuts(string moduleName);

        /// <summary>
        /// 是否已经处于锁定状态
        /// </summary>
        bool Exsited { get; }

        /// <summary>
        /// 锁定桌面
        /// </summary>
        /// <param name="msg"></param>
        void Lock(string msg);
        

        /// <summary>
        /// Unlocks the desktop locked by Lock.
        /// </summary>
        void UnLock(string msg);
    }

    
}
