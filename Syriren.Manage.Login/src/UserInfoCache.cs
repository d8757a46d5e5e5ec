/*
 * Holds a password, whether to save it, and a first-run flag.
 */
namespace Syriren.Manage.Login
{
    public class UserInfoCache
    {
        public string Passwd { get; set; }
        public bool SavePasswd { get; set; }
        public bool FirstRun { get; set; }

        public UserInfoCache()
        {
            // Passwd starts null, and both flags start false.
            this.FirstRun = false;
        }
    }
}
