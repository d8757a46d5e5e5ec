/*
 * Dialog that connects a network share with a user name and password and can also map it to a
 * drive letter. bConnect_Click normalizes the path into \\server\share form and calls the engine's
 * mapping method. On success it raises SettingChanged and ResourceConnected and sets DialogResult
 * true; on failure it shows an error and the dialog stays open. The drive box decides whether a
 * drive is mapped and, through TextChanged, labels the button Map or Connect, while Enter and
 * Escape act like the Connect and Cancel buttons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Syriren.Controls;
using System.Text.RegularExpressions;
using Syriren.V2v.Resources;
using System.Windows.Threading;

namespace Syriren.V2v.FileTask
{
    public partial class WinConnectResource : SyrirenChildWindow
    {
        /// <summary>
        /// Carries what the user typed for the resource and account to ResourceConnected handlers.
        /// </summary>
        public class ResourceConnectedEventArgs : EventArgs
        {
            public ResourceConnectedEventArgs(string ResourceName, string UserName, string Password)
            {
                resourceName = ResourceName;
                account = new UserPass();
                account.Username = UserName;
                account.Password = Password; 
            }
            public string resourceName { get; set; }
            public UserPass account { get; set; }

        }
             
        public delegate void VoidEventHandler();
        public delegate void ResourceConnectedEventHandler(object sender, ResourceConnectedEventArgs e);

        /// <summary>
        /// Setting a name also makes the field read-only, so only the drive and account can be
        /// changed.
        /// </summary>
        public string ResourceName
        {
            set
            {
                tbResourceName.Text = value;
                tbResourceName.IsReadOnly = true;
            }
        }

        public string LocalName
        {
            set
            {
                tbDriveName.Text = value;
            }
        }

        public string UserName
        {
            set
            {
                tbUserName.Text = value;
            }
        }

        public string Password
        {
            set
            {
                tbPasswd.Password = value;
            }
        }

        /// <summary>
        /// With mappingDrive true the connect-or-map choice panel is hidden and focus goes to the
        /// drive box; otherwise focus goes to the resource name box.
        /// </summary>
        public WinConnectResource(bool mappingDrive)
        {
            InitializeComponent();
            if (mappingDrive)
            {
                this.Loaded += new RoutedEventHandler(focusDriveName);
                spMapOrNot.Visibility = Visibility.Collapsed;
            }
            else
                this.Loaded += new RoutedEventHandler(focusResourceName);
            cbConnectAndMap.IsChecked = true;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private Syriren.Domain.V2v2.Self V2vEngine
        {
            get { return SyrirenProxy.V2v.Engine; }
        }

        public event VoidEventHandler SettingChanged;
        public event ResourceConnectedEventHandler ResourceConnected;
      
        //解决Loaded时候加载 无法获取焦点问题
        void focusDriveName(object sender, EventArgs e)
        {
            // Detaches itself so focus is set only on the first Loaded, then defers Focus by 100
            // ms with a one-shot timer that stops on its first tick.
            this.Loaded -= new RoutedEventHandler(focusDriveName);
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            timer.Tick += (sender2, e2) =>
                              {
                                  tbDriveName.Focus();
                                  timer.Stop();
                              };
            timer.Start();   
        }

        void focusResourceName(object sender, EventArgs e)
        {
            // Same deferred one-shot focus as focusDriveName, for the resource name box.
            this.Loaded -= new RoutedEventHandler(focusResourceName);
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
            timer.Tick += (sender2, e2) =>
            {
                tbResourceName.Focus();
                timer.Stop();
            };
            timer.Start();   
        }

        private void bConnect_Click(object sender, RoutedEventArgs e)
        {
            string originalResourceName = tbResourceName.Text;
            // Trims spaces and trailing backslashes; a name without a leading double backslash
            // loses any other leading backslash and gets two, so both "server\share\" and
            // "\server\share" become "\\server\share".
            string resourceName = originalResourceName.Trim(new char[]{' '}).TrimEnd('\\');
            if (!resourceName.StartsWith(@"\\"))
            {
                resourceName = resourceName.Trim('\\');
                resourceName = @"\\"+resourceName;
            }
            string driveName;
            if (hadDriveName())
            {
                string drive = tbDriveName.Text;
                // A bare letter gets a colon, so "Z" becomes "Z:"; an empty drive means connect
                // without mapping.
                if (drive.Length == 1) drive += ":";
                driveName = drive;
            }
            else 
                driveName = string.Empty;
            string remoteName = resourceName;
            string userName = tbUserName.Text;
            string passwd = tbPasswd.Password;
            // Returns 0 on success; other values are compared with the logon-failure and
            // access-denied codes below.
            uint ret = V2vEngine.MapNetResourceToDiriver(driveName,remoteName,string.Empty,userName,passwd);
            if (ret == 0)
            {
                if (SettingChanged!=null)   SettingChanged();
                // The event carries the text of the boxes as typed, not the normalized path.
                if (ResourceConnected != null) ResourceConnected(this,new ResourceConnectedEventArgs(tbResourceName.Text,tbUserName.Text,tbPasswd.Password));
                DialogResult = true;
            }
            else 
                if (ret == Syriren.Domain.V2v2.CONSTS.ERROR_LOGON_FAILURE)
                {
                    // Logon failure names the host in the message and still raises SettingChanged,
                    // but DialogResult is not set, so the user can try again.
                    string hostName = MapDriveSetting.getHostName(remoteName);
                    string alert = string.Format(Strings.mapDriveF1,hostName);
                    MsgBox.Error(alert);
                    if (SettingChanged != null) SettingChanged(); 
                }
                else
                    if (ret == Syriren.Domain.V2v2.CONSTS.ERROR_ACCESS_DENIED)
                    {
                       MsgBox.Error(Strings.mapDriveF2);
                    }
                    else
                    {
                       MsgBox.Error(Strings.mapDriveF3);
                    }
        }

        /// <summary>
        /// True when the drive box, after trimming spaces, holds one letter with an optional colon,
        /// e.g. "z" or "Z:"; "Z:\" and an empty box give false.
        /// </summary>
        private bool hadDriveName()
        {
            string driveName = tbDriveName.Text.Trim(new char[]{' '});
            string regexStr = "^[a-zA-Z][:]?$";
            Match m = System.Text.RegularExpressions.Regex.Match(driveName, regexStr);
            if (m.Success)
                return true;
            else
                return false;
        }

        private void bCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Keeps the button label in step with whether a valid drive letter is entered.
        /// </summary>
        private void tbDriveName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (hadDriveName())
                bConnect.Content = Strings.map;
            else
                bConnect.Content = Strings.connect;
        }

        /// <summary>
        /// Both choice handlers clear the drive box; connect-only also disables it, so hadDriveName
        /// stays false and no drive is mapped.
        /// </summary>
        private void cbConnectAndMap_Checked(object sender, RoutedEventArgs e)
        {
            this.tbDriveName.Text = string.Empty;
            this.tbDriveName.IsEnabled = true;
        }

        private void cbConnectOnly_Checked(object sender, RoutedEventArgs e)
        {
            this.tbDriveName.Text = string.Empty;
            this.tbDriveName.IsEnabled = false;
        }

        /// <summary>
        /// Enter and Escape are marked handled and run the Connect or Cancel handler, which ignore
        /// their null arguments; other keys stay unhandled and keep routing.
        /// </summary>
        private void ChildWindow_KeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            if (e.Key == Key.Enter)
            {
                bConnect_Click(null, null);
            }
            else if (e.Key == Key.Escape)
            {
                bCancel_Click(null,null);  
            }
            else e.Handled = false;
        }
    }
}
