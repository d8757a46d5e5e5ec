/*
 * Settings panel for two UDP port ranges, a local one and a destination one, each with a
 * default/custom radio pair and begin/end text boxes. Load copies the four stored ports into
 * _oldData and the text boxes, and it checks Default for a range only when both of its ends equal
 * the constants. Save parses the four boxes and rejects non-numeric or out-of-range text with a
 * message box and an error highlight. When any port differs from _oldData, Save re-reads the
 * settings, replaces the four port fields and writes them. Load must run before Save, which
 * compares against _oldData.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Domain.Coree;
using System.Windows.Controls.Primitives;

namespace Syriren.Options.ControlPanel
{
    public partial class UDPPortRange : UserControl, ISettingGroup
    {
        public class Data : ISettingData
        {
            /// <summary>
            /// Default range values; the Default radio handlers copy them into the text boxes, and
            /// IsLocalDefault and IsDstDefault compare against them.
            /// </summary>
            public const ushort DEFAULT_LOCAL_BEGIN = 666;
            public const ushort DEFAULT_LOCAL_END = 49152;

            public const ushort DEFAULT_DST_BEGIN = 666;
            public const ushort DEFAULT_DST_END = 57344;

            public ushort LocalBegin { get; set; }
            public ushort LocalEnd { get; set; }

            public ushort DstBegin { get; set; }
            public ushort DstEnd { get; set; }

            public bool IsLocalDefault
            {
                // Both ends must match; e.g. 666 to 49152 is default, but 666 to 49151 counts as
                // custom.
                get { return LocalBegin == DEFAULT_LOCAL_BEGIN && LocalEnd == DEFAULT_LOCAL_END; }
            }

            public bool IsDstDefault
            {
                get { return DstBegin == DEFAULT_DST_BEGIN && DstEnd == DEFAULT_DST_END; }
            }

            public bool HasChanged(object other)
            {
                var data = other as Data;
                // Any one of the four ports differing counts as a change.
                return !(LocalBegin == data.LocalBegin &&
                         LocalEnd == data.LocalEnd &&
                         DstBegin == data.DstBegin &&
                         DstEnd == data.DstEnd);
            }
        };

        private Data _oldData;

        public UDPPortRange()
        {
            InitializeComponent();
        }

        public bool Load(ICoreEngine engine)
        {
            LocalSettings settings;
            uint ret = engine.Option.GetSettings(out settings);
            if (ret != RC.OK)
                throw new LoadSettingException(SettingGroups.UDPPortRange);

            _oldData = new Data();
            _oldData.LocalBegin = settings._udpAllowBegin;
            _oldData.LocalEnd = settings._udpAllowEnd;

            _oldData.DstBegin = settings._dstUpdAllowBegin;
            _oldData.DstEnd = settings._dstUdpAllowEnd;

            tbLocalBegin.Text = _oldData.LocalBegin.ToString();
            tbLocalEnd.Text = _oldData.LocalEnd.ToString();

            tbDstBegin.Text = _oldData.DstBegin.ToString();
            tbDstEnd.Text = _oldData.DstEnd.ToString();

            // When a default radio button becomes checked, its Checked handler disables the boxes
            // and rewrites them with the default numbers, which in that case equal the loaded
            // ones.
            rbLocalDefault.IsChecked = _oldData.IsLocalDefault;
            rbLocalCustom.IsChecked = !_oldData.IsLocalDefault;

            rbDstDefault.IsChecked = _oldData.IsDstDefault;
            rbDstCustom.IsChecked = !_oldData.IsDstDefault;

            UpdateErrorState(true);
            return true;
        }

        public bool Save(ICoreEngine engine)
        {
            UpdateErrorState(true);
            var data = new Data();
            try
            {
                // ushort.Parse accepts only 0 to 65535: "abc" raises FormatException and "70000"
                // raises OverflowException, and both are handled below.
                data.LocalBegin = ushort.Parse(tbLocalBegin.Text);
                data.LocalEnd = ushort.Parse(tbLocalEnd.Text);

                data.DstBegin = ushort.Parse(tbDstBegin.Text);
                data.DstEnd = ushort.Parse(tbDstEnd.Text);
            }
            catch (Exception ex)
            {
                // Any other exception type is rethrown unchanged.
                if (!(ex is FormatException) && !(ex is OverflowException))
                    throw;
                MessageBox.Show("通讯端口: 输入的端口无效", "格式错误", MessageBoxButton.OK);
                UpdateErrorState(false);
                // Nothing is written when any box fails to parse, and _oldData stays as loaded.
                return false;
            }

            if (data.HasChanged(_oldData))
            {
                LocalSettings settings;
                // Re-reading keeps the other stored fields; only the four port fields are
                // replaced.
                uint ret = engine.Option.GetSettings(out settings);
                if (ret != RC.OK)
                    throw new LoadSettingException(SettingGroups.UDPPortRange);

                settings._udpAllowBegin = data.LocalBegin;
                settings._udpAllowEnd = data.LocalEnd;

                settings._dstUpdAllowBegin = data.DstBegin;
                settings._dstUdpAllowEnd = data.DstEnd;

                uint ret1 = engine.Option.SetSettings(settings);
                uint ret2 = engine.Option.SetSettings(settings);

                // Success needs both SetSettings results to equal RC.OK. _oldData moves only then,
                // so a failed write is retried by the next Save.
                bool succ = ret1 == RC.OK && ret2 == RC.OK;
                if(succ)
                {
                    _oldData = data;
                }
                UpdateErrorState(succ);
                return succ;
            }
            else
            {
                UpdateErrorState(true);
                return true;
            }
        }

        public SettingGroups ID { get { return SettingGroups.UDPPortRange; } }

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

        /// <summary>
        /// Selecting the default range locks the boxes and fills them with the default numbers, so
        /// Save reads the defaults from the text boxes like any custom value.
        /// </summary>
        private void rbLocalDefault_Checked(object sender, RoutedEventArgs e)
        {
            tbLocalBegin.IsEnabled = false;
            tbLocalEnd.IsEnabled = false;

            tbLocalBegin.Text = Data.DEFAULT_LOCAL_BEGIN.ToString();
            tbLocalEnd.Text = Data.DEFAULT_LOCAL_END.ToString();
        }

        /// <summary>
        /// Custom only unlocks the boxes; they keep their current text, which is the defaults right
        /// after switching from Default.
        /// </summary>
        private void rbLocalCustom_Checked(object sender, RoutedEventArgs e)
        {
            tbLocalBegin.IsEnabled = true;
            tbLocalEnd.IsEnabled = true;
        }

        private void rbDstDefault_Checked(object sender, RoutedEventArgs e)
        {
            tbDstBegin.IsEnabled = false;
            tbDstEnd.IsEnabled = false;
            tbDstBegin.Text = Data.DEFAULT_DST_BEGIN.ToString();
            tbDstEnd.Text = Data.DEFAULT_DST_END.ToString();
        }

        private void rbDstCustom_Checked(object sender, RoutedEventArgs e)
        {
            tbDstBegin.IsEnabled = true;
            tbDstEnd.IsEnabled = true;
        }
    }
}
