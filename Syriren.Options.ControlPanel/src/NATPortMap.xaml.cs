/*
 * Edits the engine's UDP port mapping as one setting group. Load reads the enabled flag and both
 * ports into _oldData and fills the radio buttons and text boxes; Save parses the boxes, writes to
 * the engine only when the result differs from _oldData, and replaces _oldData only after a zero
 * error code. The title border turns to the error brush whenever a save fails validation or the
 * engine call.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Controls;
using Syriren.Domain.Coree;
using Syriren.Options.ControlPanel;

namespace Syriren.Options.ControlPanel
{
    public partial class NATPortMap : UserControl, ISettingGroup
    {
        public NATPortMap()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Used when loading fails: clears and locks both radios and both boxes so nothing can be
        /// edited from an unknown state.
        /// </summary>
        void GoDisabledState()
        {
            rbDisabled.IsEnabled = rbCustom.IsEnabled = false;
            tbInner.Text = tbOuter.Text = string.Empty;
            tbInner.IsEnabled = tbOuter.IsEnabled = false;
        }
        public bool Load(ICoreEngine engine)
        {
            uint errorCode = engine.Option.GetUdpPortMapping(out _oldData._isEnable, out _oldData._inner, out _oldData._outer);
            if (errorCode != 0)
            {
                GoDisabledState();
                throw new LoadSettingException(this.ID);
            }
            if (!_oldData._isEnable)
            {
                rbDisabled.IsChecked = true;
            }
            else
            {
                rbCustom.IsChecked = true;
                tbInner.Text = _oldData._inner.ToString();
                tbOuter.Text = _oldData._outer.ToString();
            }
            return true;
        }

        public bool Save(ICoreEngine engine)
        {
            // Clears any highlight left by an earlier failed save before validating again.
            UpdateErrorState(true);

            Data newData = new Data();
            newData._isEnable = rbCustom.IsChecked.Value;
            if (newData._isEnable)
            {
                // ushort parsing rejects empty text, negatives and values over 65535, such as
                // 70000; the ports are only read when the mapping is enabled.
                if (!ushort.TryParse(tbInner.Text, out newData._inner) || !ushort.TryParse(tbOuter.Text, out newData._outer))
                {
                    UpdateErrorState(false);
                    MessageBox.Show("NAT端口映射: 输入的端口无效", "格式错误", MessageBoxButton.OK);
                    return false;
                }
            }

            bool ret;
            if (newData.HasChanged(_oldData))
            {
                uint errorCode;
                if (newData._isEnable)
                {
                    errorCode = engine.Option.SetUdpPortMapping(true, newData._inner, newData._outer);
                }
                else
                {
                    // Disabling sends zero for both ports, whatever the boxes hold.
                    errorCode = engine.Option.SetUdpPortMapping(false, 0, 0);
                }
                ret = errorCode == 0;
                if (ret)
                {
                    // Moving the baseline only on success means a failed write is tried again on
                    // the next Save.
                    _oldData = newData;
                }
            }
            else
                ret = true;

            UpdateErrorState(ret);

            return ret;
        }


        void UpdateErrorState(bool succ)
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
        Data _oldData;
        public SettingGroups ID
        {
            get { return SettingGroups.NATPortMap; }
        }

        private void rbDisabled_Checked(object sender, RoutedEventArgs e)
        {
            tbInner.IsEnabled = tbOuter.IsEnabled = false;
        }

        private void rbCustom_Checked(object sender, RoutedEventArgs e)
        {
            tbInner.IsEnabled = tbOuter.IsEnabled = true;
        }

        public struct Data
        {
            internal bool _isEnable;
            internal ushort _inner;
            internal ushort _outer;
            public bool HasChanged(Data other)
            {
                // Two disabled states count as equal whatever ports they carry, so disabled with
                // port 5000 against disabled with 0 is no change and nothing is written.
                if (!_isEnable && !other._isEnable) return false;

                return (_isEnable != other._isEnable) || (_inner != other._inner) || (_outer != other._outer);
            }
        }
    }
}
