/*
 * A user control that tracks named pop windows in two groups, tasks and services. Each group is a
 * dictionary keyed by the pop's Name plus an observable collection of the pop's Base info, and the
 * Add and Remove methods change both together so bound views follow. Creating an instance
 * registers it as Pop.TaskBar. HideAll and Clear also work on the static Pop.Windows list, and
 * Clear suspends removals while it kills every pop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Syriren.Window
{
    public class ITaskBar : UserControl
    {
        /// <summary>
        /// 帐号
        /// </summary>
        public ulong Uin;
        /// <summary>
        /// 记录任务的状态 key name value status
        /// </summary>
        public Dictionary<string, PopInfo> PopInfoCache;

        /// <summary>
        /// 头部图标点击连击时发生的事件
        /// 通过这个事件来控制任务是否显示/隐藏
        /// </summary>
        public event EventHandler UIDo;

        public ObservableCollection<PopBasicInfo> TasksInfos { get; set; }
        public ObservableCollection<PopBasicInfo> ServicesInfos { get; set; }

        public Dictionary<string, Pop> Tasks { get; set; }
        public Dictionary<string, Pop> Services { get; set; }

        public ITaskBar()
        {
            TasksInfos = new ObservableCollection<PopBasicInfo>();
            ServicesInfos = new ObservableCollection<PopBasicInfo>();
            Tasks = new Dictionary<string, Pop>();
            Services = new Dictionary<string, Pop>();
            // This is a static assignment, so the most recently constructed taskbar is the one Pop
            // sees.
            Pop.TaskBar = this;
        }
        /// <summary>
        /// 添加一个任务
        /// </summary>
        /// <param name="pop">那个任务</param>
        public void AddTask(Pop pop)
        {
            // A pop whose name is already present is ignored, so the first pop under a name stays.
            if (!Tasks.ContainsKey(pop.Name))
            {
                Tasks.Add(pop.Name, pop);
                // 这里将会触发图标的  新增任务事件
                TasksInfos.Add(pop.Base);
            }
        }

        // 是全删时标记 ，在全删时这里的删除不再起作用
        bool IsClearAll = false;
        /// <summary>
        /// 移除一个任务
        /// </summary>
        /// <param name="pop">那个任务</param>
        public void RemoveTask(Pop pop)
        {
            // If a pop's OnlyKill leads back here during Clear, changing Tasks inside Clear's
            // foreach would throw; the flag turns such calls into no-ops.
            if (IsClearAll) return;
            // Removal requires this exact instance to be stored, not just a pop with the same
            // name.
            if (Tasks.ContainsValue(pop))
            {
                Tasks.Remove(pop.Name);
                // 这里将会触发图标的  移除任务事件
                TasksInfos.Remove(pop.Base);
            }
        }
        /// <summary>
        /// 添加一个服务
        /// </summary>
        /// <param name="pop">那个服务</param>
        public void AddService(Pop pop)
        {
            if (!Services.ContainsKey(pop.Name))
            {
                Services.Add(pop.Name, pop);
                // 这里将会触发图标的  新增任务事件
                ServicesInfos.Add(pop.Base);
            }
        }
        /// <summary>
        /// 移除一个服务
        /// </summary>
        /// <param name="pop">那个服务</param>
        public void RemoveService(Pop pop)
        {
            if (IsClearAll) return;
            // Unlike RemoveTask, services are matched by name only.
            if (Services.ContainsKey(pop.Name))
            {
                Services.Remove(pop.Name);
                // 这里将会触发图标的  移除任务事件
                ServicesInfos.Remove(pop.Base);
            }
        }
        /// <summary>
        /// 切换任务状态
        /// </summary>
        public void ToggleDisplay(Pop pop)
        {
            pop.ToggleStatus();
        }
        /// <summary>
        /// 触发UI更新
        /// </summary>
        public void UpdateUI(Pop pop)
        {
            // Does nothing when nothing is subscribed to UIDo.
            UIDo?.Invoke(pop, null); 
        }
        /// <summary>
        /// 隐藏所有任务
        /// </summary>
        public void HideAll()
        {
            int c = Syriren.Window.Pop.Windows.Count;
            // Walking backwards, for example indices 2, 1, 0 for three windows, keeps the lower
            // indices valid if Hide removes its window from the list.
            for (int i = c -1; i >= 0; i--)
            {
                Syriren.Window.Pop.Windows[i].Hide(true);
            }
        }
        /// <summary>
        /// 直接清空
        /// </summary>
        public void Clear()
        {
            TasksInfos.Clear();
            ServicesInfos.Clear();
            IsClearAll = true;
            foreach (var item in Tasks.Values)
            {
                item.OnlyKill();
            }
            foreach (var item in Services.Values)
            {
                item.OnlyKill();
            }
            // Pop.Windows is cleared here as well, so no window entry outlives the clear.
            Syriren.Window.Pop.Windows.Clear();
            Services.Clear();
            Tasks.Clear();
            // Resetting the flag lets later RemoveTask and RemoveService calls work normally
            // again.
            IsClearAll = false;
        }
    }
}
