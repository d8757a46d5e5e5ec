/*
 * Settings panel for the account the service logs on as: either the built-in LocalSystem account
 * or a custom domain, user and password. Load asks the engine for the current logon user and
 * checks the matching radio button, and the radio handlers enable the text boxes only for the
 * custom choice. Save builds a Data from the UI and calls SetLogonUser only when the user name
 * differs from the loaded one, moving the baseline on success. If the logon user cannot be read,
 * all inputs are cleared and disabled and LoadSettingException is thrown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Domain.Coree;

namespace Syriren.Options.ControlPanel
{
    public partial class ServiceAccount : UserControl, ISettingGroup
    {
        public class Data : ISettingData
        {
            /// <summary>
            /// Shared instance, created on the first access of Default and reused afterwards.
            /// </summary>
            static Data _default;
            static public Data Default
            {
                get
                {
                    if (_default == null)
                        _default = new Data("LocalSystem");
                    return _default;
                }
            }

            public string User { get; set; }
            public bool IsDefault
            {
                get
                {
                    // Both the bare name and any prefixed form such as X\LocalSystem count as the
                    // default account.
                    return User == "LocalSystem" ||
                           User.EndsWith("\\LocalSystem");
                }
            }

            public Data(string u)
            {
                User = u;
            }

            public bool HasChanged(object other)
            {
                Data data = (other as Data);
                // Two default forms never count as a change; e.g. LocalSystem against
                // X\LocalSystem returns false. Otherwise user names are compared exactly, case
                // included.
                if (IsDefault && data.IsDefault)
                    return false;
                else
                    return User != data.User;
            }
        }

        private Data _oldData;

        public ServiceAccount()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Used when loading fails, so no half-filled values are left editable.
        /// </summary>
        private void GoDisabledState()
        {
            rbDefault.IsEnabled = rbCustom.IsEnabled = false;
            tbUser.Text = tbPasswd.Password = tbDomain.Text = string.Empty;
            tbUser.IsEnabled = tbPasswd.IsEnabled = tbDomain.IsEnabled = false;
        }

        public bool Load(ICoreEngine engine)
        {
            string user;
            uint ret = engine.Option.GetLogonUser(out user);
            if (ret != RC.OK)
            {
                GoDisabledState();
                throw new LoadSettingException(ID);
            }
                
            _oldData = new Data(user);
            if (_oldData.IsDefault)
                rbDefault.IsChecked = true;
            else
            {
                rbCustom.IsChecked = true;
                // Only the user name is put back into the UI; domain and password are not filled
                // from the engine.
                tbUser.Text = _oldData.User;
            }
               
            return true;
        }

        public bool Save(ICoreEngine engine) 
        {
            UpdateErrorState(true);

            Data newData;
            if (rbDefault.IsChecked.Value)
                newData = Data.Default;
            else
                newData = new Data(tbUser.Text);

            // A null _oldData means Load never succeeded, so nothing is written. Only the user
            // name decides whether anything is written; a new password or domain with the same
            // user name does not reach SetLogonUser.
            if (_oldData != null && _oldData.HasChanged(newData))
            {
                uint ret;
                if(newData.IsDefault)
                {
                    // The default account is requested with an empty domain, user and password.
                    ret = engine.Option.SetLogonUser(string.Empty, string.Empty, string.Empty);
                }
                else
                {
                    var user = tbUser.Text;
                    var passwd = tbPasswd.Password;
                    var domain = tbDomain.Text;
                    // The argument order is domain, user, password.
                    ret = engine.Option.SetLogonUser(domain, user, passwd);
                }

                bool succ = ret == RC.OK;
                UpdateErrorState(succ);
                if (succ)
                {
                    _oldData = newData;
                }
                return succ;
            }
                
            return true;
        }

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

        public SettingGroups ID { get { return SettingGroups.ServiceAccount; } }

        private void rbDefault_Checked(object sender, RoutedEventArgs e)
        {
            tbUser.IsEnabled = tbPasswd.IsEnabled = tbDomain.IsEnabled = false;
        }

        private void rbCustom_Checked(object sender, RoutedEventArgs e)
        {
            tbUser.IsEnabled = tbPasswd.IsEnabled = tbDomain.IsEnabled = true;
        }
    }
}
