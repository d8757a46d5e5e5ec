using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Syriren.Domain.Coree;
using Syriren;
using Syriren.Log;

namespace Syriren.Manage.MemberList
{
    public partial class MemberTree : UserControl, IMemberList, IDisposable
    {
        private bool _displayOnlineOnly = false;
        private DoubleClickHelper _doubleClickHelper = new DoubleClickHelper();
        private List<TreeViewItem> _lastOpenGroups;

        private static MemberTree Current { get; set; }
        private TreeViewItem[] Items { get; set; }
        public User Data { get; private set; }
        internal static DragHelper DragHelper
        {
            get
            {
                return DragHelper.Current;
            }
        }

        private IAccountController AccountController { get; set; }

        /// <summary>
        /// 仅显示在线用户
        /// </summary>
        private bool DisplayOnlineOnly
        {
            get
            {
                return _displayOnlineOnly;
            }
            set
            {
                // Setting the same value twice skips the refresh, so the toggle button and the
                // hyperlinks can both write this without repeating work.
                if (_displayOnlineOnly != value)
                {
                    _displayOnlineOnly = value;
                    UpdateDisplayOnline(_displayOnlineOnly);
                }
            }
        }

        /// <summary>
        /// 最近拖动开始之前开启的分组
        /// </summary>
        private List<TreeViewItem> LastOpenGroups
        {
            get
            {
                if (_lastOpenGroups == null)
                    _lastOpenGroups = new List<TreeViewItem>();
                return _lastOpenGroups;
            }
        }

        private object _lastMouseDownSender;
        private DateTime _lastTime;

        public MemberTree()
        {
            // Set before anything else so that static Clear can reach this instance even if a
            // later step throws.
            MemberTree.Current = this;
            InitializeComponent();
            CloseMenu();
            Data = User.Current;
            // Member data is updated from controller callbacks that may come off the UI thread, so
            // the data object is given this dispatcher to marshal through.
            Data.UIDispatcher = this.Dispatcher;
            itemMyGroup.ItemsSource = Data.Group.SortedMembers;
            Syriren.MouseWheelHelper.AddClient(RootTree);
        }

        public MemberTree(IAccountController ac, string id)
            : this()
        {
            BindAccountController(ac, id);
        }

        public void InternalClear()
        {
            // Unsubscribing with new delegates works because delegate equality compares target and
            // method, so these remove the handlers added in MemberListReady.
            if (this.AccountController != null)
            {
                this.AccountController.OnPeerOnlineChged -= new Action<uint, bool>(AccountController_OnPeerOnlineChged);
                this.AccountController.OnGroupAliases -= new Action<uint>(RefreshAliasAsync);
                this.AccountController = null;
            }

            // Only clears Current when it still points here, so an older instance being cleared
            // cannot detach a newer one.
            if (MemberTree.Current == this)
                MemberTree.Current = null;
        }

        public static void Clear()
        {
            if (MemberTree.Current != null)
                MemberTree.Current.InternalClear();
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            // Inside an unbounded parent (such as a ScrollViewer or StackPanel) the available size
            // is infinite, so 200 by 300 is used instead; the tree gets 30 less height to leave
            // room for the 30-high menu row.
            Size size = availableSize;

            if (Double.IsInfinity(availableSize.Width))
                size.Width = 200;
            if (Double.IsInfinity(availableSize.Height))
                size.Height = 300;

            RootTree.Width = size.Width;
            RootTree.Height = Math.Max(0, size.Height - 30);


            base.MeasureOverride(size);
            return size;
        }

        //成员信息初始化完成
        private void LoadReady()
        {
            this.PrepareItems();

            this.RegisterTargets();
        }

        //成员列表初始化完成
        private void MemberListReady()
        {
            // Subscribed before the online list is fetched, so a change that lands between the
            // fetch and the subscription is not missed.
            AccountController.OnPeerOnlineChged += new Action<uint, bool>(AccountController_OnPeerOnlineChged); 
            this.GetOnlineUsers();
            Data.RaiseV2vInfoReady();

            //订阅修改成员别名通知，先订阅再主动获取一次

            AccountController.OnGroupAliases += new Action<uint>(RefreshAliasAsync);
            RefreshAliasAsync(Data.Group.Uin);

            Data.RaiseGroupMembersReady();
        }

        /// <summary>
        /// Despite the name, the fetch runs synchronously on the calling thread and only the alias
        /// updates are posted to the dispatcher.
        /// </summary>
        private void RefreshAliasAsync(uint uin)
        {
            Dictionary<uint, string> dic;
            uint result = AccountController.GetGroupMemberAliasHelperSync(uin, out dic);
            if (result == 0)
            {
                this.Dispatcher.BeginInvoke(() =>
                {
                    foreach (var kv in dic)
                        this.Data.Members[kv.Key].Alias = kv.Value;
                });
            }
            else if (result == uint.MaxValue)
            {
                LogHelper.Log("获取组别名信息失败，信息可能未准备好", LogType.Warning, LogLevel.Info);
            }
            else
            {
                Tools.NotifyFail(result);
                LogHelper.Log("获取组别名信息失败", LogType.Fatal);
            }
        }

        private void AccountController_OnPeerOnlineChged(uint uin, bool online)
        {
            this.Dispatcher.BeginInvoke((() =>
            {
                // The flag and all four sorted views must be updated together, or the lists
                // disagree about who is online.
                try
                {
                    this.Data.Members[uin].Online = online;
                }
                catch (KeyNotFoundException)
                {
                    LogHelper.Log("unknown online uin, may be a trust member", LogType.Info, LogLevel.Verbose);
                    return;
                }
                this.Data.Group.SortedMembers.NotiryOnlineChanged(uin, online);
                this.Data.Group.SortedPeers.NotiryOnlineChanged(uin, online);
                this.Data.SortedMembers.NotiryOnlineChanged(uin, online);
                this.Data.SortedPeers.NotiryOnlineChanged(uin, online);
                // the moved member's item is a new one
                UpdateDisplayOnline(DisplayOnlineOnly);
            }
            ));
        }

        //内部uin读取成员信息完成
        private void GroupMembersInfoReady()
        {
            //强制自己显示为在线
            this.Data.Members[Data.ID].Online = true;

            //强制更新 自己的群列表 与 m2m/v2v 列表的排序
            this.Data.Group.SortedMembers.Sort();
            this.Data.Group.SortedPeers.Sort();

            this.Data.SortedMembers.Sort();
            this.Data.SortedPeers.Sort();

            this.Data.RaiseBasicInfoReady();
        }



        private void BlackListItem_DragDrop(object sender, DragDropEventArgs e)
        {

        }

        private void FriendItem_DragDrop(object sender, DragDropEventArgs e)
        {

        }

        private void Group_DragDrop(object sender, DragDropEventArgs e)
        {

        }

        private void Group_MyMouseDown(object sender, MouseButtonEventArgs e)
        {
            _doubleClickHelper.CheckMouseDown(e);
        }

        private void OnDoubleClick(TreeViewItem myTreeItem)
        {
        }



        private void UpdateDisplayOnline(bool displayOnlineOnly)
        {
            this.EachMemberItem(item =>
            {
                Member member = item.DataContext as Member;
                if (member != null)
                    item.Visibility = displayOnlineOnly && !member.Online ? Visibility.Collapsed : Visibility.Visible;
            });
        }

        private void EachMemberItem(MemberItemAction action)
        {
            foreach (TreeViewItem item in RootTree.Items)
            {
                this.EachMemberItem(item, action);
            }
        }
        private void EachMemberItem(TreeViewItem parent, MemberItemAction action)
        {
            foreach (object member in parent.Items)
            {
                // a member bound through ItemsSource is shown by the item's container
                TreeViewItem item = (TreeViewItem)parent.ItemContainerGenerator.ContainerFromItem(member);
                if (item.Items.Count > 0)
                    this.EachMemberItem(item, action);
                else
                    action(item);
            }
        }

        private void DragHelper_DragStart(object sender, DragStartEventArgs e)
        {
        }

        private void DragHelper_DragDrop(object sender, DragDropEventArgs e)
        {
        }

        private void CollapseGroupsForDragStart()
        {
            LastOpenGroups.Clear();
            foreach (TreeViewItem item in this.RootTree.Items)
            {
                if (item.IsExpanded)
                {
                    _lastOpenGroups.Add(item);
                    item.IsExpanded = false;
                }
            }
        }

        private void ExpandGroupsForDragDrop()
        {
            foreach (TreeViewItem item in LastOpenGroups)
            {
                item.IsExpanded = true;
            }
            LastOpenGroups.Clear();
        }

        public void BindAccountController(IAccountController ac, string id)
        {
            LogHelper.Log("Progress 10", LogType.Warning, LogLevel.Verbose);

            this.AccountController = ac;
            User.Current.ID = id;

            ac.BindDatabase(User.Current);
            ac.OnLoginProgress -= new LoginProgressEventHandler(ac_OnLoginProgress);
            ac.OnLoginProgress += new LoginProgressEventHandler(ac_OnLoginProgress);
            ac.OnQuit -= new Action<uint>(ac_OnQuit);
            ac.OnQuit += new Action<uint>(ac_OnQuit);
        }

        void ac_OnQuit(uint obj)
        {
            this.Dispatcher.BeginInvoke(() => { this.Dispose(); });
        }

        /// <summary>
        /// Progress 20, 30 and 100 start the three load stages, and each is posted to the UI
        /// thread; any other value is only logged. The stages expect to arrive in that order, since
        /// MemberListReady uses the AccountController set at bind time.
        /// </summary>
        void ac_OnLoginProgress(string id, uint progress, uint retCode)
        {
            LogHelper.Log(string.Format("Progress {0}", progress), LogType.Warning, LogLevel.Verbose);
            if (progress == 20)
            {
                this.Dispatcher.BeginInvoke(LoadReady);
            }
            if (progress == 30)
            {
                this.Dispatcher.BeginInvoke(MemberListReady);
            }
            if (progress == 100)
            {
                this.Dispatcher.BeginInvoke(GroupMembersInfoReady);
            }
        }

        private void GetOnlineUsers()
        {
            uint[] onlines;
            uint retCode = AccountController.GetOnlinesSync(out onlines);
            // Any non-zero code is reported here; online updates are applied only on 0.
            Tools.NotifyFail(retCode);
            if (retCode == 0)
            {
                foreach (uint uin in onlines)
                {
                    try
                    {
                        User.Current.Members[uin].Online = true;
                    }
                    catch (KeyNotFoundException)
                    {
                        LogHelper.Log("unknown online uin, may be a trust member", LogType.Info, LogLevel.Verbose);
                    }
                }
            }
        }

        internal void PrepareItems()
        {
        }

        private void RegisterTargets()
        {
        }

        /// <summary>A member's item of the tree, shown from the item template, is registered.</summary>
        private void MemberItem_Loaded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = VisualTreeHelper.GetParent((DependencyObject)sender) as TreeViewItem;
            if (item != null) RegisterMyTreeItem(item);
        }

        private void RegisterMyTreeItem(TreeViewItem item)
        {
            // the member card on hover
            ToolTipService.SetToolTip(item, new MyToolTip(item.DataContext));
        }

        private void hbDisplayAll_Click(object sender, RoutedEventArgs e)
        {
            this.DisplayOnlineOnly = false;
        }

        private void hbDisplayOnline_Click(object sender, RoutedEventArgs e)
        {
            this.DisplayOnlineOnly = true;
        }

        private void hbShowMember_Click(object sender, RoutedEventArgs e)
        {
        }

        private void dgGroup_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Self":
                    e.Cancel = true;
                    break;
            }
        }


        private void hbTest2_Click(object sender, RoutedEventArgs e)
        {
        }


        private void hbTest3_Click(object sender, RoutedEventArgs e)
        {
        }

        #region menu
        private void OpenMenu()
        {
            gdMenu.Visibility = Visibility.Visible;
        }

        private void CloseMenu()
        {
            gdMenu.Visibility = Visibility.Collapsed;
        }

        private bool IsMenuOpened
        {
            get
            {
                return gdMenu.Visibility == Visibility.Visible;
            }
        }

        private void UserControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseMenu();
        }

        private void btMenu_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marked handled so the click does not bubble to UserControl_MouseLeftButtonUp, which
            // would close the menu right after btMenu_Click opened it.
            e.Handled = true;
        }

        private void btDisplayOnlineOnly_Checked(object sender, RoutedEventArgs e)
        {
            DisplayOnlineOnly = true;
            CloseMenu();
            btDisplayOnlineOnly.Content = "显示所有用户"; ;
        }

        private void btDisplayOnlineOnly_Unchecked(object sender, RoutedEventArgs e)
        {
            DisplayOnlineOnly = false;
            CloseMenu();
            btDisplayOnlineOnly.Content = "只显示在线用户"; ;
        }

        /// <summary>
        /// gdMenu is a transparent overlay that covers the tree, so a click anywhere outside the
        /// menu panel closes it.
        /// </summary>
        private void gdMenu_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseMenu();
        }
        #endregion

        private void btListGroupMembers_Click(object sender, RoutedEventArgs e)
        {
            var dg = new DataGrid();
            dg.AutoGeneratingColumn += new EventHandler<DataGridAutoGeneratingColumnEventArgs>(dg_AutoGeneratingColumn);

            MouseWheelHelper.AddClient(dg);
            dg.ItemsSource = this.Data.Group.Members;
            dg.LoadingRow += new EventHandler<DataGridRowEventArgs>(dg_LoadingRow);
            // Two column filters are attached: one hides the CanEdit* and CanBindMac columns by
            // header, the other hides Self by property name.
            dg.AutoGeneratingColumn += new EventHandler<DataGridAutoGeneratingColumnEventArgs>(dgGroup_AutoGeneratingColumn);
            dg.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0xF7, 0x81, 0x90));
            Syriren.Window.Pop pop = new Syriren.Window.Pop(dg);
            pop.SetPosition(800, 600,-1,-1);
            pop.Show();

            CloseMenu();

        }

        private void dg_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            switch (e.Column.Header.ToString())
            {
                case "CanEditRset":
                case "CanEditFirewall":
                case "CanEditInfo":
                case "CanEditSubnet":
                case "CanBindMac":
                    e.Cancel = true;
                    break;
            }
        }

        private void dg_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            // Times how long the grid takes to load its rows. The timing ends only when the last
            // row of Group.Members loads, so if virtualization never realizes that row, no total
            // is logged.
            if (e.Row.GetIndex() == 0)
            {
                _lastTime = DateTime.Now;
            }
            LogHelper.Log(string.Format("Loading Row {0}", e.Row.GetIndex()), LogType.Warning);
            if (e.Row.GetIndex() == User.Current.Group.Members.Count - 1)
            {
                TimeSpan totalTime = DateTime.Now - _lastTime;
                LogHelper.Log(string.Format("Total Row Loading Time: {0}", totalTime.TotalMilliseconds), LogType.Warning);
            }
        }

        private void btListAllMembers_Click(object sender, RoutedEventArgs e)
        {
            var dg = new DataGrid();
            MouseWheelHelper.AddClient(dg);
            dg.ItemsSource = this.Data.Members;
            dg.AutoGeneratingColumn += new EventHandler<DataGridAutoGeneratingColumnEventArgs>(dgGroup_AutoGeneratingColumn);
            dg.Background = new SolidColorBrush(Color.FromArgb(0xFF, 0xF7, 0x81, 0x90));
            Syriren.Window.Pop pop = new Syriren.Window.Pop(dg);
            pop.SetPosition(800, 600,-1,-1);
            pop.Show();

            CloseMenu();
        }

        private void btGroupInfo_Click(object sender, RoutedEventArgs e)
        {
            var groupInfoPage = new GroupInfoPage();
            groupInfoPage.DataContext = Data.Group;

            Syriren.Window.Pop pop = new Syriren.Window.Pop(groupInfoPage);
            pop.Show();
            CloseMenu();
        }

        private void btMenu_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsMenuOpened)
                this.CloseMenu();
            else
                this.OpenMenu();
        }



        /// <summary>
        /// Dispose detaches this control from its parent and does not unsubscribe the controller
        /// events; InternalClear does that.
        /// </summary>
        public void Dispose()
        {
            if (this.Parent != null)
            {
                if (this.Parent is Panel)
                {
                    (this.Parent as Panel).Children.Remove(this);
                }
                else if (this.Parent is ContentControl)
                {
                    (this.Parent as ContentControl).Content = null;
                }
                else
                    System.Diagnostics.Debug.Assert(false);
            }
        }
    }
}
