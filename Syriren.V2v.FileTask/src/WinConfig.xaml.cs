using System.Windows;
using Syriren.Controls;
using Syriren.Domain.V2v2;
using Syriren.V2v.Resources;

namespace Syriren.V2v.FileTask
{
    /// <summary>
    /// The task settings: whether the engine runs send tasks, and whether a task that is due runs before one of
    /// higher priority (time first) or after it (priority first).
    /// </summary>
    public partial class WinConfig : SyrirenChildWindow
    {
        public WinConfig()
        {
            InitializeComponent();
            Title = Strings.configTask;

            bool enabled, timeFirst;
            uint err = V2vEngine.IsTaskModuleEnabled(out enabled);
            Tools.NotifyFail(err);
            cbEnableTask.IsChecked = enabled;
            err = V2vEngine.GetTaskingMode(out timeFirst);
            Tools.NotifyFail(err);
            rbTimeFirst.IsChecked = timeFirst;
            rbPriorityFirst.IsChecked = !timeFirst;
        }

        private Self V2vEngine
        {
            get { return SyrirenProxy.V2v.Engine; }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            uint err = V2vEngine.EnableTaskModule(cbEnableTask.IsChecked == true);
            if (err == Code.Enm.NoError)
                err = V2vEngine.SetTaskingMode(rbTimeFirst.IsChecked == true);
            if (err != Code.Enm.NoError)
            {
                MsgBox.Error(Strings.errorCode + Tools.ParseHexString(err));
                return;
            }
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
