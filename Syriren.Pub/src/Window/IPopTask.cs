using System.Collections.Generic;
using System.Collections.ObjectModel;
namespace Syriren.Window
{
    /// <summary>
    /// Tasks is keyed by pop Name, while Windows is a separate list searched by Find.
    /// </summary>
    public interface IPopTask
    {
        // 构造成员
        ObservableCollection<PopBasicInfo> Infos { get; set; }
        // 任务集合
        Dictionary<string, Pop> Tasks { get; set; }
        // 障体集合
        List<Pop> Windows { get; set; }
        // 当前任务窗口
        Pop CurrentPop { get; set; }
        // 事件
        event System.EventHandler UIDo;
        // 窗口处理方法
        /// <summary>
        /// 添加一个窗口进障体集合
        /// </summary>
        /// <param name="pop">窗口实例</param>
        void Add(Pop pop);
        /// <summary>
        /// 从障体集合中移除指定的窗口
        /// </summary>
        /// <param name="pop">窗口实例</param>
        void Remove(Pop pop);
        /// <summary>
        /// 切换任务窗口的显示状态
        /// </summary>
        /// <param name="pop">窗口实例</param>
        void ToggleDisplay(Pop pop);
    }
}
