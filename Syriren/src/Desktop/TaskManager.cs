/*
 * Task-bar view over the inherited task collections. Once loaded, it binds TasksInfos to the list.
 * Clicking an entry toggles that entry's window. Entries are recoloured as their windows gain or
 * lose activity, and a button hides every window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Browser;
using System.Windows.Threading;
using Syriren.Window;

namespace Syriren.Desktop
{
    public partial class TaskManager : ITaskBar
    {
        public TaskManager()
            : base()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler((e, n) =>
                {
                    taskList.ItemsSource = TasksInfos;
                    // PopActive runs on every UIDo raise and treats the sender as the window whose
                    // state changed.
                    UIDo += new EventHandler(PopActive);
                });
        }

        private void StackPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PopBasicInfo t = taskList.SelectedItem as PopBasicInfo;
            if (t != null)
            {
                // The entry's Name is the key into Tasks for the window to toggle.
                ToggleDisplay(Tasks[t.Name]);
            }
        }

        /// <summary>
        /// 有窗口状态发生改变时，这个事件，发生
        /// </summary>
        private void PopActive(object sender, EventArgs e)
        {
            SolidColorBrush gray = new SolidColorBrush(Colors.Gray);
            SolidColorBrush ora = new SolidColorBrush(Colors.Orange);
            Window.Pop pop = sender as Window.Pop;
            bool isActive = pop.IsActive;
            pop.Base.Color = isActive ? ora : gray;
            // Keeps the list highlight on the active window; IndexOf gives -1 when Base is not
            // listed, which clears the selection instead.
            if(isActive)taskList.SelectedIndex = TasksInfos.IndexOf(pop.Base);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            HideAll();
        }
    }
}
