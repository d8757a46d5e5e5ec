/*
 * Key names for stored cookie values, plus the cookie lifetime in days.
 */
namespace Syriren
{
    public class CookieInfo
    {
        public const string Language   = "L";
        /// <summary>
        /// 共7个TAB
        /// </summary>
        public const string Tab      = "SYRIREN";
        public const string Suffix = "S";

        public const string CoreP = "P";

        public const string PCID = "C";
        /// <summary>
        /// 同上的ID
        /// </summary>
        public const string ID = "ID";
        
        /// <summary>
        /// 10000 days is roughly 27 years.
        /// </summary>
        public const int expireDays = 10000;

    }
}
