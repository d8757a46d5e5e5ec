/*
 * Settings panel for a single on/off gateway flag, shown as a two-entry combo box. Load reads
 * LocalSettings, keeps the flag in _oldData and selects the matching entry. Save compares the
 * combo state with _oldData and, when they differ, re-reads the settings, sets only the gateway
 * flag and writes them back. Load has to come before Save because Save dereferences _oldData. A
 * failed write turns the title border to the error brush and leaves the baseline unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Domain.Coree;

namespace Syriren.Options.ControlPanel
{
    public partial class GatewayMode : UserControl, ISettingGroup
    {
        public class Data : ISettingData
        {
            public bool IsEnabled { get; set; }

            public bool HasChanged(object other)
            {
                return this.IsEnabled != (other as Data).IsEnabled;
            }
        };

        private Data _oldData;

        public GatewayMode()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Index 1 means enabled; index 0 and any other index, including -1 for no selection, read
        /// as disabled.
        /// </summary>
        public bool GetUIGateWayEnabled()
        {
            return cbGWMode.SelectedIndex == 1;
        }

        public void UpdateUIGateWayEnabled(bool enabled)
        {
            cbGWMode.SelectedIndex = enabled ? 1 : 0;
        }

        public bool Load(ICoreEngine engine)
        {
            _oldData = new Data();
            LocalSettings settings;
            uint ret = engine.Option.GetSettings(out settings);
            if (ret != RC.OK)
                throw new LoadSettingException(SettingGroups.GatewayMode);

            _oldData.IsEnabled = settings._gatewayEnabled;

            UpdateUIGateWayEnabled(settings._gatewayEnabled);
            UpdateErrorState(true);

            return true;
        }
        public bool Save(ICoreEngine engine)
        {
            // Clears any error highlight left by an earlier failed save before trying again.
            UpdateErrorState(true);
            var newData = new Data();
            newData.IsEnabled = GetUIGateWayEnabled();

            if (newData.HasChanged(_oldData))
            {
                LocalSettings settings;
                // A fresh read keeps all other stored fields intact; only the gateway flag is
                // overwritten.
                uint ret = engine.Option.GetSettings(out settings);
                if (ret != RC.OK)
                    throw new LoadSettingException(SettingGroups.GatewayMode);

                settings._gatewayEnabled = newData.IsEnabled;

                ret = engine.Option.SetSettings(settings);
                bool succ = ret == RC.OK;
                UpdateErrorState(succ);
                if (succ)
                {
                    _oldData = newData;
                }
                return succ;
            }

            return true;
        }

        public SettingGroups ID { get { return SettingGroups.GatewayMode; } }

        /// <summary>
        /// Clearing the local Background value lets the border fall back to its style or template
        /// colour rather than a fixed one.
        /// </summary>
        private void UpdateErrorState(bool succ)
        {
            if (succ)
            {
                bdTitle.ClearValue(Border.BackgroundProperty);
            }
            else
            {             
                bdTitle.SetValue(Border.BackgroundProperty, SettingPage.ErrorBrush);
            }
        }
    };
}
