/*
 * Shows a LoginPage centred in LayoutRoot, next to a LogPop, so the login view can be tried on its
 * own.
 */
using System.Windows.Controls;
using Syriren.Log;

namespace Syriren.Manage.Login
{
    public partial class TestPage : UserControl
    {
        /// <summary>
        /// Kept in a field so the log popup attached to LayoutRoot stays referenced for as long as
        /// the page exists.
        /// </summary>
        LogPop _logPop;
        public TestPage()
        {
            InitializeComponent();
            _logPop = new LogPop(LayoutRoot, 400,double.NaN);

            LoginPage lp = new LoginPage();
            lp.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            lp.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            // Passes null instead of a core engine.
            lp.ConnectToCoreEngine(null);
            LayoutRoot.Children.Add(lp);
        }
    }
}
