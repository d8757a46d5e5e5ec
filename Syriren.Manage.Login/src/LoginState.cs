/*
 * Names the stages of a login session, reported as old and new values by
 * LoginStateChangedEventArgs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Syriren.Manage.Login
{
    public enum LoginState
    {
        None,
        Connected,
        AuthPassed,
        LoginPending,
        LogOutPending,
        Logined,
    }
}
