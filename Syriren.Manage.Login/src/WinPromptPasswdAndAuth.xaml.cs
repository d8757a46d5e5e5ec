/*
 * Asks for a control password in a child window and checks it against the core engine given at
 * construction. The button, Enter in the password box and Enter in the window all run Auth.
 * Success caches the password on LoginPage.Current and closes with true, failure shows an error
 * text, and Escape closes with false.
 */
using System.Windows;
using System.Windows.Input;
using Syriren.Domain.Coree;
using Syriren.Resources.Lang;

namespace Syriren.Manage.Login
{
    public partial class WinPromptPasswdAndAuth : Syriren.Controls.SyrirenChildWindow
    {
        public WinPromptPasswdAndAuth(ICoreEngine engine)
        {
            InitializeComponent();
            Title = Strings.needControlPasswd;
            _coreEngine = engine;
        }

        ICoreEngine _coreEngine;

        private void btSubmit_Click(object sender, RoutedEventArgs e)
        {
            Auth(pbAuthPasswd.Password);
        }

        private void Auth(string authPasswd)
        {
            uint rt=_coreEngine.AuthConnectionSync(authPasswd);

            // Zero counts as success. Any other return code leads to the same wrong-password
            // message.
            if (rt == 0)
            {
                LoginPage.Current.CacheAuthPasswd = authPasswd;
                DialogResult = true;
            }
            else
            {
                tbError.Text = Strings.wrongPasswd;
            }
        }

        private void pbAuthPasswd_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                btSubmit_Click(null, null);
        }

        private void ChildWindow_KeyUp(object sender, KeyEventArgs e)
        {
            // Handled is set first and cleared in the default case, so only Enter and Escape are
            // consumed and other keys keep propagating.
            e.Handled = true;
            switch (e.Key)
            {
                case Key.Enter:
                    Auth(pbAuthPasswd.Password);
                    break;
                case Key.Escape:
                    DialogResult = false;
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }
    }
}
