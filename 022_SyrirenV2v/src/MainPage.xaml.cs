using System.Windows.Controls;

namespace Syriren.V2v.SelfControl
{
    /// <summary>
    /// The root that the desktop loads from Syriren.V2v.SelfControl.PageRoot.dll (Syriren.V2v.SelfControl.MainPage).
    /// </summary>
    public partial class MainPage : UserControl
    {
        public MainPage()
        {
            InitializeComponent();
        }
    }
}
