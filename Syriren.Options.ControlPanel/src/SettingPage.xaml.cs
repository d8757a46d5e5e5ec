/*
 * Hosts the settings screen: the constructor keeps only the setting controls that fit the control
 * panel mode, records them in Pages by group, and loads each one from the core engine. The search
 * box filters the remaining sections through SettingGrid's attached filter text. Save writes each
 * group back and scrolls to the first failure, and ScrollIntoView moves to a section with an
 * animated offset. DisplayMode switches between an embedded look with search and a stand-alone
 * look with a save button.
 */
namespace Syriren.Options.ControlPanel
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using Syriren.Log;
    using Syriren.Domain.Coree;

    public partial class SettingPage : UserControl
    {
        /// <summary>
        /// Maps each group to its control; only the controls kept for the current mode are added,
        /// and Save and BindingCoreEngine walk only these.
        /// </summary>
        private Dictionary<SettingGroups, UserControl> _pages =
            new Dictionary<SettingGroups, UserControl>();

        public Dictionary<SettingGroups, UserControl> Pages
        {
            get
            {
                return _pages;
            }
        }

        private ICoreEngine _coreEngine;

        internal ICoreEngine CoreEngine
        {
            get
            {
                return _coreEngine;
            }
            private set
            {
                _coreEngine = value;
            }
        }

        /// <summary>
        /// Reads and writes the Y of the TranslateTransform at index 3 of spSetting's
        /// TransformGroup; if the render transform has any other shape, the casts give null and the
        /// access throws.
        /// </summary>
        double _curTransY
        {
            get
            {
                return ((spSetting.RenderTransform as TransformGroup).Children[3]
                    as TranslateTransform).Y;
            }
            set
            {
                (
                    (
                        spSetting.RenderTransform as TransformGroup
                    ).Children[3]
                    as TranslateTransform
                ).Y = value;
            }
        }

        /// <summary>
        /// Uses the mode of Page.Current, and sets Embedded only after the other constructor has
        /// run InitializeComponent, since the DisplayMode setter touches gdSearch, btnSave and
        /// gdPadding.
        /// </summary>
        public SettingPage() : this(Page.Current.Mode) 
        {
            DisplayMode = SettingPageMode.Embedded;
        }

        public SettingPage(ControlPanelMode initMode)
        {
            InitializeComponent();
            MouseWheelHelper.AddClient(scroll);
            
            Mode = initMode;
            // Controls not used in this mode are removed from spSetting, so they are neither shown
            // nor reached by the search filter; each group key is added at most once, as
            // Dictionary.Add requires.
            if (Mode == ControlPanelMode.Syriren || Mode == ControlPanelMode.All)
            {
                Pages.Add(SettingGroups.LogLevel, logLevel);
                Pages.Add(SettingGroups.RemoteAccess, remoteAccess);
                Pages.Add(SettingGroups.GatewayMode, gatewayMode);
                Pages.Add(SettingGroups.ServiceAccount, serviceAccount);
                Pages.Add(SettingGroups.ConnectStatus, connectStatus);
                Pages.Add(SettingGroups.UDPPortRange, udpPortRange);
                Pages.Add(SettingGroups.NATPortMap, natPortMap);
                Pages.Add(SettingGroups.EncryptArithmetic, encryptArithmetic);
                Pages.Add(SettingGroups.TCPRelayOnly, tcpRelayOnly);
            }
            else 
            {
                spSetting.Children.Remove(logLevel);
                spSetting.Children.Remove(remoteAccess);
                spSetting.Children.Remove(gatewayMode);
                spSetting.Children.Remove(serviceAccount);
                spSetting.Children.Remove(connectStatus);
                spSetting.Children.Remove(udpPortRange);
                spSetting.Children.Remove(natPortMap);
                spSetting.Children.Remove(encryptArithmetic);
                spSetting.Children.Remove(tcpRelayOnly);
            }

            // V2vBasic shows in every V2v mode, V2vShare in all but V2vTask, and V2vTask in all
            // but V2vBasic.
            if (Mode == ControlPanelMode.V2v || Mode == ControlPanelMode.V2vAll || Mode == ControlPanelMode.V2vBasic || Mode == ControlPanelMode.V2vTask)
            {
                Pages.Add(SettingGroups.V2vBasic, v2vBasic);
            }
            else
            {
                spSetting.Children.Remove(v2vBasic);
            }

            if (Mode == ControlPanelMode.V2v || Mode == ControlPanelMode.V2vAll || Mode == ControlPanelMode.V2vBasic)
            {
                Pages.Add(SettingGroups.V2vShare, v2vShare);
            }
            else
            {
                spSetting.Children.Remove(v2vShare);
            }

            if (Mode == ControlPanelMode.V2v || Mode == ControlPanelMode.V2vAll || Mode == ControlPanelMode.V2vTask)
            {
                Pages.Add(SettingGroups.V2vTask, v2vTask);
            }
            else
            {
                spSetting.Children.Remove(v2vTask);
            }

            // Loading comes last so that Pages already holds every control kept for this mode.
            BindingCoreEngine(SyrirenProxy.Login.CoreEngine);
        }

        /// <summary>
        /// Setting the attached property on spSetting starts the SettingGrid cascade. The
        /// placeholder shows only while the box is empty, and the view returns to the top because
        /// the filtered content changes height.
        /// </summary>
        private void tbSerach_TextChanged(object sender, TextChangedEventArgs e)
        {
            tbMask.Text = tbSerach.Text == string.Empty ? "搜索" : string.Empty;
            spSetting.SetValue(SettingGrid.FilterTextProperty, tbSerach.Text);
            scroll.ScrollToVerticalOffset(0);
        }


        /// <summary>
        /// Every group is saved even after one fails, so all errors are found in one pass. The view
        /// then scrolls to the first failed group, looked up in Pages by its ID, which must equal
        /// its key there.
        /// </summary>
        internal bool Save()
        {
            List<ISettingGroup> failList = new List<ISettingGroup>();

            foreach (UserControl uc in Pages.Values)
            {
                if (uc is ISettingGroup)
                {
                    if (!(uc as ISettingGroup).Save(_coreEngine))
                    {
                        failList.Add(uc as ISettingGroup);
                    }
                }
            }

            if (failList.Count > 0)
            {
                ScrollIntoView(Pages[failList[0].ID]);
                return false;
            }

            return true;
        }

        private static SolidColorBrush _errorBrush = null;

        /// <summary>
        /// Created once and shared by all pages; an alpha of 136 out of 255 gives red at about half
        /// opacity.
        /// </summary>
        public static SolidColorBrush ErrorBrush
        {
            get
            {
                if (_errorBrush == null)
                    _errorBrush = new SolidColorBrush(
                        Color.FromArgb(136, 255, 0, 0)
                    );
                return _errorBrush;
            }
        }

        public Visibility SearchVisibility
        {
            get
            {
                return gdSearch.Visibility;
            }
            set
            {
                gdSearch.Visibility = value;
            }
        }

        private SettingPageMode _displayMode;
        public SettingPageMode DisplayMode
        {
            get
            {
                return _displayMode;
            }
            set
            {
                _displayMode = value;
                // Values other than StandAlone and Embedded are stored but change no visibility.
                if (_displayMode == SettingPageMode.StandAlone)
                {
                    SearchVisibility = Visibility.Collapsed;
                    btnSave.Visibility = Visibility.Visible;
                    gdPadding.Visibility = Visibility.Collapsed;
                }
                else if(_displayMode == SettingPageMode.Embedded)
                {
                    SearchVisibility = Visibility.Visible;
                    btnSave.Visibility = Visibility.Collapsed;
                    gdPadding.Visibility = Visibility.Visible;
                }
            }
        }

        public ControlPanelMode Mode { get; set; }


        public void ScrollIntoView(System.Windows.FrameworkElement element)
        {
            // Collapsed elements, and elements not yet laid out, are skipped, since their position
            // would be meaningless.
            if (element.Visibility == Visibility.Visible && element.ActualHeight > 1)
            {
                GeneralTransform g = element.TransformToVisual(spSetting);
                Point p = g.Transform(new Point(0, 0));

                double originVerticalOffset = scroll.VerticalOffset;
                double newVerticalOffset = p.Y;

                // Example: an element whose top is 500 within spSetting, while the view is at 200,
                // gives 300. The first keyframe becomes 300 plus the current translation, the view
                // jumps to 500 at once, and the storyboard then runs from that keyframe value.
                double offset = newVerticalOffset - originVerticalOffset;

                (StoryboardScroll.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0].Value =
                    offset + _curTransY;

                scroll.ScrollToVerticalOffset(newVerticalOffset);

                StoryboardScroll.Begin();
            }
        }

        /// <summary>
        /// Clearing the box raises TextChanged, which resets the filter.
        /// </summary>
        private void tbEmptySearchText_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            tbSerach.Text = string.Empty;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            bool ret = Save();
            if (!ret)
            {
                MsgBox.Error("保存失败");
            }
        }

        public void BindingCoreEngine(ICoreEngine engine)
        {

            CoreEngine = engine;

            foreach (UserControl uc in Pages.Values)
            {
                if (uc is ISettingGroup)
                {
                    LogHelper.Log(
                        string.Format("Loading Setting: {0}", (uc as ISettingGroup).ID),
                        LogType.DBG, Syriren.Log.LogLevel.Verbose);
                    // A LoadSettingException is logged and the next group still loads; any other
                    // exception propagates to the caller.
                    try
                    {

                        (uc as ISettingGroup).Load(_coreEngine);
                    }
                    catch (LoadSettingException ex)
                    {
                        LogHelper.Log(
                            string.Format("Fail to load setting: {0}", ex.SettingGroup),
                            LogType.FileAndWindow, Syriren.Log.LogLevel.Verbose);
                    }
                }
            }
        }
    }
}
