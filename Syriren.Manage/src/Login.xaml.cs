/*
 * Login form that remembers accounts in Cache.Logins, keyed by user name. The constructor marks
 * the user as not logged in and offers the remembered names. Leaving the name box fills in a saved
 * password. The button records the form's values before it sends the login request.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Data;

namespace Syriren.Manage
{
    public partial class Login : UserControl
    {

        public Login()
        {
            // This is set before the form is built, so Page.CheckLogin keeps showing this form
            // until the state changes.
            Cache.myInfo.state = UserStatus.UnLogin;
            InitializeComponent();
            userName.ItemsSource = Cache.Logins.Keys;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Remembers the account, then sends the typed name and password to the page's SyrirenLogin;
            // the packet stays current until the page answers with SL.Call("Login") or SL.Call("Logout").
            SetCacheLogins();
            object[] parms = new object[] { userName.Text.ToString(), userps.Password.ToString() };
            Packet pack = new Packet(this, PacketType.AjaxFunction, true, "SyrirenLogin", parms, null);
            // The packet's loading popup (the Loading control), closed when the packet completes.
            Pop p = pack.Pop("login", null, false);
        }




        private void userName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(userName.Text))
            {
                // For a known name, the password is filled in only when that entry has savePs set;
                // otherwise both boxes stay as typed.
                if (Cache.Logins.ContainsKey(userName.Text))
                {
                    MyInfo m = Cache.Logins[userName.Text];
                    if (m.savePs)
                    {
                        userps.Password = m.password;
                        savePsCheck.IsChecked = m.savePs;
                    }
                }
                else
                {
                    // An unknown name clears the save check box but keeps any typed password.
                    savePsCheck.IsChecked = false;
                }
            }
        }
        /// <summary>
        /// Creates or updates the entry for the typed name; an empty name stores nothing.
        /// </summary>
        public void SetCacheLogins()
        {
            string uname = userName.Text;
            MyInfo myInfo;
            if (!string.IsNullOrEmpty(uname))
            {
                if (Cache.Logins.ContainsKey(uname))
                {
                    myInfo = Cache.Logins[uname];
                }
                else
                {
                    myInfo = new MyInfo();
                    Cache.Logins.Add(uname,myInfo);
                }
                myInfo.id = uname;
                // The password is stored even when savePs is false; userName_LostFocus reads it
                // back only when savePs is true.
                myInfo.password = userps.Password;
                // GetValueOrDefault gives false for a null check state, so an indeterminate box
                // counts as unchecked.
                myInfo.savePs = savePsCheck.IsChecked.GetValueOrDefault() && savePsCheck.IsChecked.HasValue;
                myInfo.autoLogin = autoLoginCheck.IsChecked.GetValueOrDefault() && autoLoginCheck.IsChecked.HasValue;
            }
        }
    }
}
