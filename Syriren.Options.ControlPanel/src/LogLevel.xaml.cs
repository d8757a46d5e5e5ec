/*
 * Settings page that shows the core engine's log level on a slider and opens pop-up windows for
 * engine events and logs. Load reads the level into _oldLevel as a baseline, and Save writes the
 * slider's level back only when it differs from that baseline. UpdateErrorState marks a failed
 * write by colouring the title border.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Syriren.Domain.Coree;
using Syriren.Manage;

namespace Syriren.Options.ControlPanel
{
    public class LogLevel : UserControl, ISettingGroup
    {
        internal Border bdTitle;
        internal Slider slider;
        internal HyperlinkButton btGoEvent;
        internal HyperlinkButton btGoLog;

        /// <summary>
        /// Guard so that repeated InitializeComponent calls load the XAML only once.
        /// </summary>
        private bool _contentLoaded;
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new global::System.Uri("/Syriren.Options.ControlPanel;component/SettingPages/LogLevel.xaml", global::System.UriKind.Relative));
            this.bdTitle = ((global::System.Windows.Controls.Border)(this.FindName("bdTitle")));
            this.slider = ((global::System.Windows.Controls.Slider)(this.FindName("slider")));
            this.btGoEvent = ((global::System.Windows.Controls.HyperlinkButton)(this.FindName("btGoEvent")));
            this.btGoLog = ((global::System.Windows.Controls.HyperlinkButton)(this.FindName("btGoLog")));
        }

        /// <summary>
        /// Baseline level for Save's change check; it stays 0 until a Load succeeds.
        /// </summary>
        private uint _oldLevel;

        public LogLevel()
        {
            this.InitializeComponent();
        }

        private void btGoEvent_Click(object sender, RoutedEventArgs e)
        {
            var control = new CoreEngineEvent();
            // Binds to the current login session's engine, not the engine passed to Load or Save.
            control.BindCoreEnghine(SyrirenProxy.Login.CoreEngine);
            var win = new Window.Pop(control);
            win.SetName("系统事件", null);
            win.Show();
        }

        private void btGoLog_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the event window, this window gets no name before it is shown.
            var control = new CoreEngineLog();
            control.BindCoreEngine(SyrirenProxy.Login.CoreEngine);
            var win = new Window.Pop(control);
            win.Show();
        }

        private void HorizontalThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            // Snaps the slider to the nearest whole step after a drag, e.g. 2.5 becomes 3 and 2.49
            // becomes 2.
            this.slider.Value = Math.Truncate(this.slider.Value + 0.5);
        }


        #region ISettingGroup Members
        public bool Load(ICoreEngine engine)
        {
            CoreEngine.LogLevel level;
            var res = engine.Option.GetLogLevel(out level);
            var succ = res == CORE_RET_VAL.SUCCESS;
            if(succ)
            {
                _oldLevel = (uint)level;
                // The slider shows the engine level plus one, e.g. engine level 0 sits at slider
                // position 1.
                this.slider.Value = _oldLevel + 1;
            }

            // On failure the slider and _oldLevel keep their previous values, and the error
            // highlight is left untouched.
            return succ;
        }

        public bool Save(ICoreEngine engine)
        {
            // Clears any highlight from an earlier failed save before comparing.
            this.UpdateErrorState(true);
            // Reverses the Load offset, e.g. slider 3 saves level 2. The slider must stay at or
            // above 1, since uint 0 - 1 wraps around.
            var level = (uint)this.slider.Value - 1;
            // An unchanged level skips the write, so reopening and saving costs no engine call.
            if (level != _oldLevel)
            {
                var res = CORE_RET_VAL.SUCCESS;
                engine.Option.SetLogLevel((CoreEngine.LogLevel)level);
                var succ = res == CORE_RET_VAL.SUCCESS;
                this.UpdateErrorState(succ);
                if (succ)
                {
                    // The baseline moves only on success, so a failed write is retried on the next
                    // Save.
                    _oldLevel = level;
                }
            }


            // Save reports success on every path, whatever the write result.
            return true;
        }

        #endregion

        /// <summary>
        /// Clearing the background restores the border's default or styled brush instead of setting
        /// a fixed colour.
        /// </summary>
        private void UpdateErrorState(bool succ)
        {
            if (succ)
            {
                this.bdTitle.ClearValue(Border.BackgroundProperty);
            }
            else
            {
                this.bdTitle.SetValue(Border.BackgroundProperty, SettingPage.ErrorBrush);
            }
        }

        public SettingGroups ID { get { return SettingGroups.LogLevel; } }
    }

}
