/*
 * Label text that the setting filter searches; Text reads back Content's string form, and the
 * control is kept out of the keyboard tab order.
 */
namespace Syriren.Options.ControlPanel
{
    using System.Windows.Controls;

    public class SettingLabel : ContentControl
    {
        public string Text
        {
            get
            {
                return Content.ToString();
            }
            set
            {
                Content = value;
            }
        }

        public SettingLabel()
        {
            IsTabStop = false;
        }
    }
}
