/*
 * Setting group for remote control: whether it is enabled, and its password. Load reads the
 * enabled flag from the engine and the password last saved in isolated site storage, falling back
 * to the default, then fills the radio buttons and both password boxes. Save checks that the two
 * boxes match, compares the result with the last loaded or saved Data, and calls the engine only
 * when something changed, storing the password after success. Errors show as an ErrorBrush title
 * background. A mismatch message appears at once on save, or one second after typing stops.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using Syriren.Domain.Coree;

namespace Syriren.Options.ControlPanel
{
    public partial class RemoteAccess : UserControl, ISettingGroup
    {
        #region In: MaxAuthLength, DefaultAuthPasswd
        /// <summary>
        /// Sent as the password when remote control is disabled, and used when no password has been
        /// stored.
        /// </summary>
        public const string DefaultAuthPassword = "admin";
        public const int MAX_AUTH_PASSWORD_LENGTH = 31;
        #endregion

        #region private elements
        /// <summary>
        /// Snapshot of the enabled flag and password, compared in Save to skip the engine call when
        /// nothing changed.
        /// </summary>
        public class Data : ISettingData
        {
            private bool _enable;
            private string _password;

            public bool IsEnabled { get { return _enable; } set { _enable = value; } }
            public string Passwd { get { return _password; } set { _password = value; } }

            public bool HasChanged(object other)
            {
                Data o = other as Data;
                return IsEnabled != o.IsEnabled || Passwd != o.Passwd;
            }
        }

        /// <summary>
        /// Baseline for change detection, set by Load and replaced after each successful save.
        /// </summary>
        private Data _oldData;
        /// <summary>
        /// Delays the mismatch message while the user is still typing.
        /// </summary>
        private DispatcherTimer _confirmTimer = new DispatcherTimer();
        private bool _loadError = false;
        #endregion

        #region de/ctor's
        public RemoteAccess()
        {
            InitializeComponent();
            _confirmTimer.Interval = TimeSpan.FromMilliseconds(1000);
            _confirmTimer.Tick += new EventHandler(ConfirmTimer_Tick);
            this.tbConfirmError.Visibility = System.Windows.Visibility.Collapsed;
        }
        #endregion

        #region locale functions
        private void rbEnable_Checked(object sender, RoutedEventArgs e)
        {
            this.pbPassword.IsEnabled = this.pbConfirm.IsEnabled = true;
        }

        /// <summary>
        /// The boxes get the default password, which is what Save sends while disabled, so the two
        /// boxes match.
        /// </summary>
        private void rbDisable_Checked(object sender, RoutedEventArgs e)
        {
            this.pbPassword.IsEnabled = this.pbConfirm.IsEnabled = false;
            this.pbPassword.Password = this.pbConfirm.Password = DefaultAuthPassword;
        }

        /// <summary>
        /// Used after a failed load to lock every input and clear both boxes.
        /// </summary>
        private void GoDisabledState()
        {
            this.rbEnable.IsEnabled = this.rbDisable.IsEnabled = false;
            this.pbPassword.Password = this.pbConfirm.Password = string.Empty;
            this.pbPassword.IsEnabled = this.pbConfirm.IsEnabled = false;
        }
        #endregion

        #region ISettingGroup Members
        public bool Load(ICoreEngine engine)
        {
            bool enabled;
            uint ec = engine.Option.IsRemoteControlEnabled(out enabled);
            // A nonzero code is a failure: the group is locked, marked as not loaded, and the
            // failure reaches the caller as LoadSettingException.
            if (ec != 0)
            {
                _loadError = true;
                GoDisabledState();
                throw new LoadSettingException(this.ID);
            }

            _oldData = new Data() { IsEnabled = enabled };

            if (IsolatedStorageSettings.SiteSettings.Contains(Syriren.Manage.Login.Setting.SyrirenAuthPassName))
                _oldData.Passwd = IsolatedStorageSettings.SiteSettings[Syriren.Manage.Login.Setting.SyrirenAuthPassName] as string;
            else
                _oldData.Passwd = DefaultAuthPassword;

            // Checking a radio button runs its Checked handler; rbDisable fills the boxes with the
            // default, so the stored password is written after this.
            if (enabled)
                this.rbEnable.IsChecked = true;
            else
                this.rbDisable.IsChecked = true;

            this.pbPassword.Password = this.pbConfirm.Password = _oldData.Passwd;

            // Clears the title error; the boxes now match, so the mismatch message is hidden.
            UpdateErrorState(true);
            return true;
        }

        public bool Save(ICoreEngine engine)
        {
            // Clears any earlier error marking before validating again.
            UpdateErrorState(true);
            if (_loadError)
            {
                UpdateErrorState(false);
                return false;
            }

            bool enable = this.rbEnable.IsChecked.Value;

            // While enabled, a mismatch shows the message at once and fails the save.
            if (enable && !UpdateConfirmErrorState(false))
            {
                UpdateErrorState(false);
                return false;
            }

            string password = enable ? this.pbPassword.Password : DefaultAuthPassword;

            Data newData = new Data() { IsEnabled = enable, Passwd = password };

            // Example: enabled with "abc" changed to disabled gives (false, default), which
            // differs, so the engine is called with the default password.
            if (newData.HasChanged(_oldData))
            {
                uint ec = engine.Option.EnableRemoteControl(newData.IsEnabled, newData.Passwd);
                bool succ = ec == 0;
                UpdateErrorState(succ);

                if (succ)
                {
                    // Stored only after the engine accepts it, so storage keeps the last accepted
                    // password.
                    IsolatedStorageSettings.SiteSettings[Syriren.Manage.Login.Setting.SyrirenAuthPassName] = password;
                    _oldData = newData;
                }

                return succ;
            }

            return true;
        }

        /// <summary>
        /// Success clears the title background and rechecks the confirm boxes at once; failure only
        /// paints the title.
        /// </summary>
        void UpdateErrorState(bool succ)
        {
            if (succ)
            {
                this.bdTitle.ClearValue(Border.BackgroundProperty);
                UpdateConfirmErrorState(false);

            }
            else
            {
                this.bdTitle.SetValue(Border.BackgroundProperty, SettingPage.ErrorBrush);
            }
        }

        public SettingGroups ID
        {
            get { return SettingGroups.RemoteAccess; }
        }
        #endregion

        #region controls event handlers
        private void pbConfirm_PasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdateConfirmErrorState(true);
        }

        private void pbPassword_PasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdateConfirmErrorState(true);
        }

        /// <summary>
        /// Fires once after the wait, then shows the message if the boxes still differ.
        /// </summary>
        private void ConfirmTimer_Tick(object sender, EventArgs e)
        {
            _confirmTimer.Stop();
            UpdateConfirmErrorState(false);
        }

        /// <summary>
        /// Returns true when the boxes match. Each call stops the timer, so every keystroke
        /// restarts the one-second wait, and a match hides the message at once.
        /// </summary>
        private bool UpdateConfirmErrorState(bool errorDelay)
        {
            _confirmTimer.Stop();
            if (this.pbPassword.Password != this.pbConfirm.Password)
            {
                if (errorDelay)
                    _confirmTimer.Start();
                else
                    this.tbConfirmError.Visibility = System.Windows.Visibility.Visible;
                return false;
            }

            this.tbConfirmError.Visibility = System.Windows.Visibility.Collapsed;
            return true;
        }

        /// <summary>
        /// Selecting everything on focus lets new typing replace the whole password.
        /// </summary>
        private void pbPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            this.pbPassword.SelectAll();
        }

        private void pbConfirm_GotFocus(object sender, RoutedEventArgs e)
        {
            this.pbConfirm.SelectAll();
        }
        #endregion
    }
}
