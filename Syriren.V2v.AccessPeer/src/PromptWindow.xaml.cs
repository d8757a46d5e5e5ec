/*
 * Shows a password prompt under a caller-supplied title and reports the entered text through
 * PromptString when the window closes. OK with non-blank text, or Enter, sets _hasValue and keeps
 * the text. Any other close, such as Escape, blanks the text first, so subscribers get an empty
 * string for a cancelled prompt.
 */
using System;
using System.Windows;
using System.Windows.Controls;
namespace Syriren.V2v.AccessPeer
{
    public partial class PromptWindow : Syriren.Controls.SyrirenChildWindow
    {
        /// <summary>
        /// Set only by OK or Enter; the Closed handler reads it to decide whether the password
        /// survives.
        /// </summary>
        private bool _hasValue;

        public event EventHandler<PromptStringEventArgs> PromptString;

        public PromptWindow(string Title)
        {
            InitializeComponent();         
            tbInputBox.Password = "";
            this.Closed += new EventHandler(PromptWindow_Closed);
            this.tbInputTitle.Text = Title;
            // Focus waits for Loaded, so the user can type into the password box without a click.
            this.Loaded += new RoutedEventHandler(PromptWindow_Loaded);         
        }
        void PromptWindow_Closed(object sender, EventArgs e)
        {
            if (_hasValue == false)
                this.tbInputBox.Password = string.Empty;
            if (PromptString != null)
                this.PromptString(this, new PromptStringEventArgs(this.tbInputBox.Password));
        }
        void PromptWindow_Loaded(object sender, RoutedEventArgs e)
        {
            tbInputBox.Focus();
        }
        private void bInputOk_Click(object sender, RoutedEventArgs e)
        {
            // Trimmed only for the emptiness check; Closed reports the untrimmed password.
            string value = tbInputBox.Password.Trim();
            if (!string.IsNullOrEmpty(value))
            {
                _hasValue = true;
                this.Close();
            }
            else
            {
                MsgBox.Error(Syriren.V2v.Resources.Strings.enterPass);
            }
        }
        private void LayoutRoot_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                e.Handled = true;
                _hasValue = true;
                this.Close();
            }
            else if (e.Key == System.Windows.Input.Key.Escape)
            {
                e.Handled = true;
                this.Close();
            }
        }
    }
}
