/*
 * Shows a single checkbox for the core engine's TCP-only relay flag and writes it back when
 * changed. Load reads LocalSettings from the engine, shows the flag and keeps a Data snapshot of
 * it. Save compares the checkbox with that snapshot and calls the engine only when they differ. A
 * failed write tints the title border with the error brush, and a successful one clears it. Load
 * must run before Save, because Save compares against the snapshot Load creates.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Syriren.Domain.Coree;

namespace Syriren.Options.ControlPanel
{
    public class TCPRelayOnly : UserControl,ISettingGroup
    {
        internal Border bdTitle;
        internal CheckBox cbTCPOnly;

        /// <summary>
        /// Makes repeated InitializeComponent calls load the XAML only once.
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
            global::System.Windows.Application.LoadComponent(this, new global::System.Uri("/Syriren.Options.ControlPanel;component/SettingPages/TCPRelayOnly.xaml", global::System.UriKind.Relative));
            this.bdTitle = ((global::System.Windows.Controls.Border)(this.FindName("bdTitle")));
            this.cbTCPOnly = ((global::System.Windows.Controls.CheckBox)(this.FindName("cbTCPOnly")));
        }

        /// <summary>
        /// Holds the value last loaded or last saved successfully.
        /// </summary>
        private Data _oldData;

        public class Data : ISettingData
        {
            public bool OnlyUseTCP { get; set; }

            #region ISettingGroupData Members

            public bool HasChanged(object other)
            {
                return this.OnlyUseTCP != (other as Data).OnlyUseTCP;
            }

            #endregion
        }



        public TCPRelayOnly()
        {
            this.InitializeComponent();
        }

        #region ISettingGroup Members
        public bool Load(ICoreEngine engine)
        {
            _oldData = new Data();
            LocalSettings settings;
            var res = engine.Option.GetSettings(out settings);
            if (res != CORE_RET_VAL.SUCCESS)
            {
                throw new LoadSettingException(SettingGroups.TCPRelayOnly);
            }
            _oldData.OnlyUseTCP = settings._onlyUseTcp;
            this.cbTCPOnly.IsChecked = settings._onlyUseTcp;

            // Clears any error tint left over from an earlier failed save.
            this.UpdateErrorState(true);

            return true;
        }

        public bool Save(ICoreEngine engine)
        {
            UpdateErrorState(true);

            var newData = new Data();
            newData.OnlyUseTCP = this.cbTCPOnly.IsChecked.Value;
            if (newData.HasChanged(_oldData))
            {
                LocalSettings settings;
                // Re-reads the full settings so that every other field is written back as read and
                // only the TCP flag changes.
                var res = engine.Option.GetSettings(out settings);
                if (res != CORE_RET_VAL.SUCCESS)
                {
                    throw new LoadSettingException(SettingGroups.TCPRelayOnly);
                }
                settings._onlyUseTcp = newData.OnlyUseTCP;
                res = engine.Option.SetSettings(settings);
                var succ = res == CORE_RET_VAL.SUCCESS;
                UpdateErrorState(succ);
                if (succ)
                {
                    // The snapshot moves forward only on success, so an unchanged checkbox after a
                    // failed write is still treated as a change.
                    _oldData = newData;
                }

                return succ;

            }
            // Nothing changed, so the engine is not called and the save counts as successful.
            return true;
        }

        public SettingGroups ID { get { return SettingGroups.TCPRelayOnly; } }

        #endregion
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
    }
}
