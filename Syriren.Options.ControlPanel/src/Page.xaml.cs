/*
 * Hosts the control panel: an accordion of setting sections, each with menu items, beside a
 * settingPage that shows the SettingGroups pages. The constructor removes the sections the chosen
 * mode hides, then waits for the accordion's first real size before opening the requested
 * position. Choosing a menu item scrolls settingPage to the group named by that item's Tag. Apply
 * saves and stays open, OK saves and closes only on success, and Cancel closes at once. Closing
 * raises Close, and the page's own handler for it closes the popup window that holds it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Syriren.Domain.Coree;
using Syriren.Domain.V2v2;

namespace Syriren.Options.ControlPanel
{
    public partial class Page : UserControl, IControlPanel, IWindow
    {
        /// <summary>
        /// Set in every constructor, so it refers to the page built most recently.
        /// </summary>
        internal static Page Current;

        #region private elements
        private ListBoxItem _lastItem = null;
        private ICoreEngine _coreEngine;

        #endregion

        #region de/ctor's
        /// <summary>
        /// Opens on ConnectStatus in Syriren mode.
        /// </summary>
        public Page()
            : this(ControlPanelPosition.ConnectStatus, ControlPanelMode.Syriren)
        {
        }

        public Page(ControlPanelPosition position, ControlPanelMode mode)
        {
            Mode = mode;
            Current = this;
            InitializeComponent();

            // The `as` cast yields null if the login object is not an ICoreEngine.
            BindCoreEngine(SyrirenProxy.Login.GetCoreEngine() as ICoreEngine);

            this.Close += new EventHandler(Page_Close);

            /* init accordion */
            SizeChangedEventHandler hold = null;
            // The handler is declared before it is assigned so the lambda can detach itself.
            // GoPosition then runs once, on the first size change where both width and height are
            // above zero.
            hold = new SizeChangedEventHandler((object sender, SizeChangedEventArgs e) =>
            {
                if (e.NewSize.Width > 0 && e.NewSize.Height > 0)
                {
                    this.accordion.SizeChanged -= hold;
                    GoPosition(position);

                }
            });
            this.accordion.SizeChanged += hold;

            // Syriren mode drops the V2v section; the V2v modes drop System and Network, and
            // V2vBasic and V2vTask each also drop one V2v item. All keeps everything.
            switch (mode)
            {
                case ControlPanelMode.All:
                    break;
                case ControlPanelMode.Syriren:
                    accordion.Items.Remove(this.aiV2v);
                    break;
                case ControlPanelMode.V2vAll:
                    accordion.Items.Remove(this.aiSystem);
                    accordion.Items.Remove(this.aiNetwork);
                    break;
                case ControlPanelMode.V2vBasic:
                    accordion.Items.Remove(this.aiSystem);
                    accordion.Items.Remove(this.aiNetwork);
                    accordion.Items.Remove(this.itV2vTask);
                    break;
                case ControlPanelMode.V2vTask:
                    accordion.Items.Remove(this.aiSystem);
                    accordion.Items.Remove(this.aiNetwork);
                    accordion.Items.Remove(this.itV2vShare);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Opens the accordion section that holds the position, then selects each menu item whose
        /// TextBlock Tag equals the position name, ignoring case, and scrolls to it. Example:
        /// RemoteAccess selects aiSystem, then the item tagged "RemoteAccess", and settingPage
        /// scrolls to the RemoteAccess group.
        /// </summary>
        private void GoPosition(ControlPanelPosition position)
        {
            switch (position)
            {
                case ControlPanelPosition.LogLevel:
                case ControlPanelPosition.RemoteAccess:
                case ControlPanelPosition.GatewayMode:
                case ControlPanelPosition.ServiceAccount:
                case ControlPanelPosition.EncryptArithmetic:
                    aiSystem.IsSelected = true;
                    break;

                case ControlPanelPosition.ConnectStatus:
                case ControlPanelPosition.UDPPortRange:
                case ControlPanelPosition.NATPortMap:
                case ControlPanelPosition.TCPRelayOnly:
                    aiNetwork.IsSelected = true;
                    break;
                case ControlPanelPosition.V2vBasic:
                case ControlPanelPosition.V2vShare:
                case ControlPanelPosition.V2vTask:
                    aiV2v.IsSelected = true;
                    break;
                default:
                    break;
            }

            List<ListBoxItem> items = MyVisualTreeHelper.GetElementsByType<ListBoxItem>(accordion, false);

            foreach (ListBoxItem i in items)
            {
                if (i.Content is TextBlock && ((i.Content as TextBlock).Tag).ToString().Equals(position.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    i.IsSelected = true;
                    // The handler reads only the sender, so passing null event args is enough.
                    LeftMenu_MouseLeftButtonDown(i.Content as TextBlock, null);
                }
            }
        }

        /// <summary>
        /// Any exception while finding or closing the popup is swallowed, so closing never fails
        /// visibly.
        /// </summary>
        private void Page_Close(object sender, EventArgs e)
        {
            try
            {
                Syriren.Window.Pop.Find(this.WindowInfo.PopName).Close();
            }
            catch
            {
            }
        }

        private void BindCoreEngine(ICoreEngine engine)
        {
            _coreEngine = engine;
        }
        #endregion

        #region common
        private void LeftMenu_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock tbl = sender as TextBlock;

            try
            {
                // The Tag must name a SettingGroups member, matched case-insensitively. A bad tag
                // or a group with no page only trips a Debug.Assert, which release builds leave
                // out.
                SettingGroups group = (SettingGroups)Enum.Parse(typeof(SettingGroups), tbl.Tag.ToString(), true);
                this.settingPage.ScrollIntoView(settingPage.Pages[group]);
            }
            catch
            {
                System.Diagnostics.Debug.Assert(false, "can't find SettingGroup");
            }
        }

        private void Accordion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps one item selected across the section lists by deselecting the item tracked last
        /// before recording the new one.
        /// </summary>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_lastItem != null)
                _lastItem.IsSelected = false;

            if (e.AddedItems.Count > 0)
            {
                ListBoxItem item;
                try
                {
                    FrameworkElement element = e.AddedItems[0] as FrameworkElement;
                    // Climbs three visual parents from the selected content to reach its
                    // ListBoxItem, so this depends on the item template's depth.
                    item = VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(element))) as ListBoxItem;
                    System.Diagnostics.Debug.Assert(item != null);

                    _lastItem = item;
                }
                catch
                {
                    System.Diagnostics.Debug.Assert(false, "can't find ListBoxItem");
                }
            }
        }

        private void btApply_Click(object sender, RoutedEventArgs e)
        {
            this.settingPage.Save();
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            OnClose(EventArgs.Empty);
        }

        private void btOk_Click(object sender, RoutedEventArgs e)
        {
            // The dialog stays open when any group fails to save, so the marked errors remain
            // visible.
            if (this.settingPage.Save())
                OnClose(EventArgs.Empty);
        }
        #endregion

        #region IControlPanel
        public event EventHandler Close;
        internal ControlPanelMode Mode;

        /// <summary>
        /// The constructor subscribes Page_Close, so raising Close always also closes the hosting
        /// popup.
        /// </summary>
        private void OnClose(EventArgs e)
        {
            if (Close != null)
                Close(this, e);
        }

        #endregion

        #region v2v
        Syriren.Domain.V2v2.Self _v2vEngine;
        #endregion

        #region IWindow Members
        WindowInfo _winInfo;
        /// <summary>
        /// The first read creates a default WindowInfo when none was set; the setter replaces it.
        /// </summary>
        public WindowInfo WindowInfo
        {
            get
            {
                if (_winInfo == null)
                    _winInfo = new WindowInfo("控制面板", null, null, 0);
                return _winInfo;
            }
            set
            {
                _winInfo = value;
            }
        }


        #endregion

    }
}
