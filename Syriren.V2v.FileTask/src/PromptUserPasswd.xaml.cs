/*
 * Prompt that sets the core service's logon account from the domain, user and password fields.
 * OnOk fires only after SetLogonUser succeeds; a failure shows an error and leaves the prompt
 * open. OnCancel simply reports dismissal to the host window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Syriren.V2v.Resources;
using Syriren.Domain.Coree;

namespace Syriren.V2v.FileTask
{
    public partial class PromptUserPasswd : UserControl
    {
        private Syriren.Domain.Coree.ICoreEngine _coreEngine;

        public event EventHandler OnOk;
        public event EventHandler OnCancel;

        public PromptUserPasswd()
        {
            InitializeComponent();

            _coreEngine = SyrirenProxy.Login.GetCoreEngine() as Syriren.Domain.Coree.ICoreEngine;
        }

        private void btOk_Click(object sender, RoutedEventArgs e)
        {
            uint ret = _coreEngine.Option.SetLogonUser(tbDomain.Text, tbUser.Text, tbPasswd.Password);
            if (ret != (uint)CallStatus.Success)
            {
                MsgBox.Error(Strings.setSyrirenUserF);
            }else
            {
                if(OnOk != null)OnOk(this, EventArgs.Empty);
            }
        }

        private void btCancel_Click(object sender, RoutedEventArgs e)
        {
            if (OnCancel != null) OnCancel(this, EventArgs.Empty);
        }



        /// <summary>
        /// Enter and Escape act as the OK and Cancel buttons and are marked handled; any other key
        /// is left unhandled so it keeps bubbling.
        /// </summary>
        private void UserControl_KeyUp(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            if (e.Key == Key.Enter)//Enter
            {
                btOk_Click(null, null);
            }
            else if (e.Key == Key.Escape) //Esc
            {
                btCancel_Click(null, null);
            }
            else
            {
                e.Handled = false;
            }
        }
    }
}
