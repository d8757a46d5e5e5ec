/*
 * Runs a WPF settings panel where the user types a new login password twice and saves it through
 * an asynchronous call. While typing, a mismatch between the two boxes is shown only after a
 * one-second pause. Load clears both boxes and the error display. Save checks that the boxes
 * match, skips the call when the new password is empty, and otherwise passes it to
 * Model.Current.LNSetGroupPasswd. Pending and LastOPSucc report the state of that call: Save sets
 * them, and the callback updates them when it finishes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Syriren.Domain.Coree;
using Syriren.Obravo;

namespace Syriren.Options.ControlPanel
{
    public interface IAsyncSettingGroup : ISettingGroup
    {
        bool Pending { get; set; }
        bool LastOPSucc { get; set; }
    }
    public partial class ObravoPassword : UserControl, IAsyncSettingGroup
    {
        public class Data : ISettingData
        {
            string newPasswd;
            public string NewPassword { get { return newPasswd; } set { newPasswd = value; } }
            public bool HasChanged(object other)
            {
                // The other argument is ignored, so any non-empty new password counts as a change.
                // With both boxes empty, Save returns true without making the call.
                return !String.IsNullOrEmpty(NewPassword);
            }
        }

        /// <summary>
        /// Each keystroke stops and restarts this one-second timer through UpdateConfirmErrorState,
        /// so a mismatch message appears only once typing pauses.
        /// </summary>
        DispatcherTimer _confirmTimer = new DispatcherTimer();
        Data _oldData;
        public ObravoPassword()
        {
            // Required to initialize variables
            InitializeComponent();

            //common part
            Pending = false;
            LastOPSucc = true;

            //private part
            _confirmTimer.Interval = TimeSpan.FromMilliseconds(1000);
            _confirmTimer.Tick += ConfirmTimer_Tick;
            tbConfirmError.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// On success this also rechecks the confirmation, and the message is hidden immediately if
        /// the boxes match.
        /// </summary>
        void UpdateErrorState(bool succ)
        {
            //update error display
            if (succ)
            {
                bdTitle.ClearValue(Border.BackgroundProperty);
                UpdateConfirmErrorState(false);
            }
            else
            {
                bdTitle.SetValue(Border.BackgroundProperty, SettingPage.ErrorBrush);
            }
        }
        void ConfirmTimer_Tick(object sender, EventArgs e)
        {
            //update error display
            _confirmTimer.Stop();
            UpdateConfirmErrorState(false);
        }
        /// <summary>
        /// Returns whether the two boxes match. With errorDelay true, a mismatch only starts the
        /// timer, whose tick calls back here with false to show the message. With false, the
        /// message shows at once.
        /// </summary>
        bool UpdateConfirmErrorState(bool errorDelay)
        {
            _confirmTimer.Stop();
            if (tbxChgPassFirst.Password != tbxChgPassSecond.Password)
            {
                if (errorDelay)
                    _confirmTimer.Start();
                else
                    tbConfirmError.Visibility = Visibility.Visible;
                return false;
            }
            else
            {
                tbConfirmError.Visibility = Visibility.Collapsed;
                return true;
            }
        }

        private void tbxChgPassSecond_PasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdateConfirmErrorState(true);
        }

        private void tbxChgPassFirst_PasswordChanged(object sender, RoutedEventArgs e)
        {
            UpdateConfirmErrorState(true);
        }

        #region ISettingGroup Members
        public SettingGroups ID
        {
            get { return SettingGroups.LoginPassword; }
        }

        public bool Load(ICoreEngine engine)
        {
            tbxChgPassFirst.Password = tbxChgPassSecond.Password = string.Empty;
            UpdateErrorState(true);
            _oldData = new Data();
            return true;
        }

        public bool Save(ICoreEngine engine)
        {
            //update error display
            UpdateErrorState(true);
            // A mismatch shows the message immediately and marks the title with the error brush,
            // and Save reports failure without sending anything.
            if (!UpdateConfirmErrorState(false))
            {
                UpdateErrorState(false);
                return false;
            }
            
            string newPasswd = tbxChgPassFirst.Password;
            Data newData = new Data() { NewPassword = newPasswd };
            if (!newData.HasChanged(_oldData))
                return true;

            // LastOPSucc stays false until the callback confirms success, so readers see a failure
            // if the call never succeeds.
            Pending = true;
            LastOPSucc = false;
            Syriren.Obravo.Model.Current.LNSetGroupPasswd(
                Syriren.Obravo.U.C.Admin.Uin, Syriren.Obravo.Model.Current.CachePasswd, newPasswd,
                (ex) =>
                {
                    // A non-null exception leaves LastOPSucc false, but Pending is cleared in
                    // either case.
                    if (ex == null) {
                        LastOPSucc = true;
                    }
                    //update UI control
                    Pending = false;
                }
                );

            return true;
        }

        #endregion


        #region IAsyncSettingGroup Members

        public bool Pending
        {
            get;
            set;
        }

        public bool LastOPSucc
        {
            get;
            set;
        }

        #endregion
    }
}
