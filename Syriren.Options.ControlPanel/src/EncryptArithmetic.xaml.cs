/*
 * Settings panel that shows the stored encryption type in a combo box and writes it back. Load
 * reads LocalSettings through the engine, keeps the value in _oldData and selects the matching
 * combo entry. Save builds a new Data from the combo and, only if it differs, re-reads the
 * settings, replaces that one field and stores them. Load must run before Save, which dereferences
 * _oldData. A failed read throws LoadSettingException, and a failed write paints the title border
 * with the error brush.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Domain.Coree;

namespace Syriren.Options.ControlPanel
{
    public partial class EncryptArithmetic : UserControl, ISettingGroup
    {
        /// <summary>
        /// Snapshot of this panel's value, compared between the loaded state and the current UI.
        /// </summary>
        public class Data : ISettingData
        {
            public LocalSettings.EncryptionType Type { get; set; }

            public bool HasChanged(object other)
            {
                // Expects other to be a Data; only the encryption type is compared.
                return this.Type != (other as Data).Type;
            }
        };

        public EncryptArithmetic()
        {
            InitializeComponent();
        }

        public bool Load(ICoreEngine engine)
        {
            LocalSettings settings;
            uint ret = engine.Option.GetSettings(out settings);
            if (ret != RC.OK)
                throw new LoadSettingException(SettingGroups.EncryptArithmetic);
               
            _oldData = new Data();
            _oldData.Type = settings._encryptType;
            // The combo index is the enum value itself, so the item order in the combo must match
            // the enum order; e.g. a stored value of 1 selects the second item.
            cbArithmetic.SelectedIndex = (int)settings._encryptType;
            UpdateErrorState(true);

            return true;
        }
        public bool Save(ICoreEngine engine)
        {
            UpdateErrorState(true);
            var newData = new Data();
            // Reverse of the mapping in Load: the selected index is cast through byte to the enum.
            newData.Type = (LocalSettings.EncryptionType)(byte)cbArithmetic.SelectedIndex;

            if (_oldData.HasChanged(newData))
            {
                LocalSettings settings;
                // Settings are read again so every other stored field keeps its current value and
                // only the encryption type is replaced.
                uint ret = engine.Option.GetSettings(out settings);
                if (ret != RC.OK)
                    throw new LoadSettingException(SettingGroups.EncryptArithmetic);

                settings._encryptType = newData.Type;

                ret = engine.Option.SetSettings(settings);
                bool succ = ret == RC.OK;
                UpdateErrorState(succ);
                if (succ)
                {
                    // The baseline moves only on success, so after a failed write the next Save
                    // sees the change again and retries.
                    _oldData = newData;
                }
                return succ;
            }

            return true;
        }

        public SettingGroups ID { get { return SettingGroups.EncryptArithmetic; } }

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

        private Data _oldData;
    }
}
