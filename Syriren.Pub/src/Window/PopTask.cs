/*
 * Tracks pop-up task windows: Tasks maps each window's Name to the window, and Infos holds that
 * window's Base entry beside it. Add and Remove keep those two in step but never touch the
 * separate Windows list, which is what Find and HideAll search. Each constructed instance replaces
 * the static TaskComlun. SetStatus switches a window between active and inactive and then raises
 * UIDo.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
namespace Syriren.Window
{
    public class PopTask : UserControl, IPopTask
    {
        // 事件
        private EventHandler uiDo;

        // 构造成员
        private ObservableCollection<PopBasicInfo> infos;
        // 成员属性
        public ObservableCollection<PopBasicInfo> Infos
        {
            get { return infos; }
            set { infos = value; }
        }
        // 任务集合
        private Dictionary<string, Pop> tasks;
        // 成员属性
        public Dictionary<string, Pop> Tasks
        {
            get { return tasks; }
            set { tasks = value; }
        }
        // pop窗口集合
        private List<Pop> windows;
        // 成员属性
        public List<Pop> Windows
        {
            get { return windows; }
            set { windows = value; }
        }
        // 当前pop窗口
        private Pop targetPop;
        // 成员属性
        public Pop CurrentPop
        {
            get { return targetPop; }
            set { targetPop = value; }
        }

        #region 窗口处理
        // 事件
        public event EventHandler UIDo
        {
            add
            {
                // Both accessors lock on the instance so concurrent subscribe and unsubscribe
                // calls don't lose a handler.
                lock (this) { uiDo += value; }
            }
            remove
            {
                lock (this) { uiDo -= value; }
            }
        }

        // 公共静态变量
        private static PopTask taskComlun;
        // 相应属性
        /// <summary>
        /// 使用全局变量，<br/>
        /// 置于vnn/window/PopTask.cs
        /// </summary>
        public static PopTask TaskComlun
        {
            get { return PopTask.taskComlun; }
            private set { PopTask.taskComlun = value; }
        }

        public PopTask()
        {
            Infos = new ObservableCollection<PopBasicInfo>();
            Tasks = new Dictionary<string, Pop>();
            Windows = new List<Pop>();
            TaskComlun = this;
        }
        /// <summary>
        /// Linear scan returning the first window in Windows whose Name matches, or null if none
        /// does or the list is empty.
        /// </summary>
        public Pop Find(string name)
        {
            Pop result = null;

            foreach (Pop pop in Windows)
            {
                if (pop.Name == name)
                {
                    result = pop;
                    break;
                }
            }

            return result;
        }
        public void Add(Pop pop)
        {
            // A window whose Name is already a key is ignored, so the first one registered stays.
            if (!Tasks.ContainsKey(pop.Name))
            {
                Tasks.Add(pop.Name, pop);
                Infos.Add(pop.Base);
            }
        }
        public void Remove(Pop pop)
        {
            if (Tasks.ContainsValue(pop))
            {
                Tasks.Remove(pop.Name);
                Infos.Remove(pop.Base);
            }
        }
        public void ToggleDisplay(Pop pop)
        {
            // Activates a window that is Max_Min, Auto_Min or not the current one; only the
            // current window in any other size state gets hidden.
            if (pop.Size == WindowSize.Max_Min || pop.Size == WindowSize.Auto_Min || pop != CurrentPop)
                pop.Active();
            else
                pop.Hide(false);
        }

        public void SetStatus(Pop pop, bool active)
        {
            // An inactive window shows its mask grid and stops mouse handling; an active one
            // collapses the mask.
            pop.MainGrid.MaskGrid.Visibility = active ? Visibility.Collapsed : Visibility.Visible;

            pop.Mousehelper.IsEnable = active;
            pop.IsActive = active;

            // Copying the field to a local first avoids a null call if the last handler
            // unsubscribes after the check.
            EventHandler handler = uiDo;
            if (handler != null) handler(pop, null);
        }

        public void HideAll()
        {
            int c = Windows.Count;
            for (int i = c - 1; i >= 0; i--)
            {
                Windows[i].Hide(true);
            }
        }
        #endregion
    }
}
