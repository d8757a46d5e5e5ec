/*
 * Loads the XAML layout, which creates errorTxt, before showing the given text in it.
 */
using System.Windows.Controls;

namespace Syriren
{
    public partial class ErrorPage : UserControl
    {
        public ErrorPage(string txt)
        {
            InitializeComponent();
            errorTxt.Text = txt;
        }
    }
}
