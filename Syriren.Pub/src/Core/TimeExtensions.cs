using System;

namespace Syriren.Core
{
    /// <summary>
    /// Extension forms of TimeHelper's conversions, for the seconds-since-1970 fields of the core
    /// engine's records (Member.UpdateUserInfo reads info._startTime.v2vTimeToSysTime()).
    /// </summary>
    public static class TimeExtensions
    {
        public static DateTime v2vTimeToSysTime(this uint tSeconds)
        {
            return TimeHelper.v2vTimeToSysTime(tSeconds);
        }

        public static DateTime v2vTimeToSysTime(this int tSeconds)
        {
            return TimeHelper.v2vTimeToSysTime(tSeconds);
        }
    }
}
