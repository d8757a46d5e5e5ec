/*
 * Shows a text message in a user control: the constructor builds the XAML content and then puts
 * the given string into MessageContent's Text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Window;

namespace Syriren.Window
{
    public partial class Message : UserControl
    {
        public Message(string message)
        {
            // Required to initialize variables
            InitializeComponent();
            MessageContent.Text = message;
        }
    }
}
