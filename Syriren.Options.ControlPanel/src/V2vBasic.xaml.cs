/*
 * Edits the default save folder for the V2v engine captured at construction. Load reads the path,
 * keeps it as the baseline and shows it. Save trims the text box, compares it with that baseline
 * and writes only when it differs, so Load must run before Save. The title border turns to the
 * error brush when a write fails and clears otherwise.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Syriren.Domain.V2v2;

namespace Syriren.Options.ControlPanel
{
    public partial class V2vBasic : UserControl, ISettingGroup
    {
        Data _oldData;
        Self _v2vEngine;
        public V2vBasic()
        {
            InitializeComponent();

            this._v2vEngine = SyrirenProxy.V2v.Engine;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            Syriren.Controls.SyrirenOpenFileDialog dlg = new Syriren.Controls.SyrirenOpenFileDialog();
            dlg.SelectMode = Syriren.Controls.OpenFileDialog.SelectMode.Folder;
            dlg.OnlyShowFolder = true;
            ChildWindow win = new ChildWindow();
            win.Content = dlg;
            win.OverlayBrush = null;//不需要遮罩效果
            win.Width = 800;
            win.Height = 500;

            // The folder is copied only if the dialog holds a file when the window closes, so
            // cancelling leaves the text box unchanged.
            win.Closed += (d, x) =>
            {
                if (dlg.File != null)
                {
                    this.txtSavePath.Text = dlg.File.Info.Path;
                }
            };

            // The dialog's own close only closes its host window, which then raises Closed above.
            dlg.Close += (d, x) =>
            {
                win.Close();
            };

            win.Show();
        }


        #region 实现ISettingGroup

        public bool Load(Syriren.Domain.Coree.ICoreEngine engine)
        {
            _oldData = new Data();

            string path;

            uint err = this._v2vEngine.GetDefaultSavePath(out path);

            // Any nonzero code counts as a failure.
            if (err != 0u)
            {
                throw new LoadSettingException(SettingGroups.V2vBasic);
            }

            _oldData.SavePath = path;

            this.txtSavePath.Text = path;

            UpdateErrorState(true);
            return true;
        }

        public bool Save(Syriren.Domain.Coree.ICoreEngine engine)
        {
            // Clears an earlier error highlight before a new attempt.
            UpdateErrorState(true);

            Data newData = new Data();

            newData.SavePath = txtSavePath.Text.Trim();

            // Example: with a baseline of "D:\out", a box holding " D:\out " trims to the same
            // text, so no write happens and Save returns true.
            if (newData.HasChanged(_oldData))
            {
                uint err = this._v2vEngine.SetDefaultSavePath(newData.SavePath);

                bool succ = (err == 0u);

                UpdateErrorState(succ);

                return succ;
            }
            else
            {
                return true;
            }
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

        public SettingGroups ID
        {
            get { return SettingGroups.V2vBasic; }
        }

        #endregion

        public class Data : ISettingData
        {
            public string SavePath { get; set; }
            public bool UseHttp { get; set; }

            public bool HasChanged(object other)
            {
                // UseHttp is never assigned in this panel, so both sides keep false and only
                // SavePath decides.
                return ((other as Data).SavePath != this.SavePath
                    || (other as Data).UseHttp != this.UseHttp);
            }
        }
    }
}
