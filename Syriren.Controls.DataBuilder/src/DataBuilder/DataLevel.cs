using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Syriren.Manage.Login;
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
        /// <summary>The account's group and members, with the user's own V2v address (User.V2vInfoReady).</summary>
        Account,
        BasicInfo
    }
}
