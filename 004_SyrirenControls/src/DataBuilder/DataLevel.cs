using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Manage.Login;
using Syriren.Manage.Pub;
using System.Windows.Browser;
using Syriren.Manage.MemberList;
namespace Syriren.Controls.DataBuilder
{
    /// <summary>
    /// Declaration order matters; UserBuilder compares levels with "&gt;", so new levels must be
    /// inserted by amount of data.
    /// </summary>
    public enum DataLevel
    {
        Auth,
        Login,
        BasicInfo
    }
}
