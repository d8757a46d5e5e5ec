/*
 * Converts between DateTime and whole-second counts from BaseTime, which are read as UTC, and
 * formats such counts as text. A count becomes ticks by multiplying by UnitScale, the number of
 * 100-nanosecond ticks in a second, and the result is shown in local time.
 */
using System;

namespace Syriren.Obravo
{
    //UTC 时间 1970年1月1日0时0分0秒 开始，度量单位为“秒”
    public class TimeHelper
    {
        public static readonly DateTime BaseTime = new DateTime(1970, 1, 1);
        public static readonly long UnitScale = 10000000;

        public static string v2vTimeToString(uint tSeconds)
        {
            // A uint times a long is computed as a long, so even uint.MaxValue seconds does not
            // overflow. For example, 86400 seconds gives 864,000,000,000 ticks, one day past
            // BaseTime.
            DateTime sysLongTime = TimeHelper.BaseTime + new TimeSpan(tSeconds * TimeHelper.UnitScale);
            sysLongTime = sysLongTime.ToLocalTime();
            return sysLongTime.ToLongTimeString();
        }
        public static string v2vTimeToString(int tSeconds)
        {
            if (tSeconds < 0)
                return null;
            return v2vTimeToString((uint)tSeconds);
        }

        public static DateTime v2vTimeToSysTime(uint tSeconds)
        {
            return (TimeHelper.BaseTime + new TimeSpan(tSeconds * TimeHelper.UnitScale)).ToLocalTime();
        }
        public static DateTime v2vTimeToSysTime(int tSeconds)
        {
            // Negative counts map to default(DateTime) rather than to a time before BaseTime.
            if (tSeconds < 0)
                return default(DateTime);
            return v2vTimeToSysTime((uint)tSeconds);
        }

        //系统时间转换为v2v时间
        public static int sysTimeTov2vTime(DateTime sysTime)
        {
            // Anything before the epoch gives -1. Fractional seconds are truncated.
            DateTime utcTime = sysTime.ToUniversalTime();
            if (utcTime < BaseTime)
                return -1;
            int ret = (int)(utcTime - BaseTime).TotalSeconds;
            return ret < 0 ? -1 : ret;
        }
        //时间差转换为“小时:分钟:秒钟”
        public static string intervalToString(uint tSeconds)
        {
            // Counts of one day or more show a fixed placeholder. Below that, 3725 seconds formats
            // as "01:02:05".
            if (tSeconds >= 86400)//大于一天的就不显示正常时间了
                return "99:99:99";
            string time = (new TimeSpan(tSeconds * TimeHelper.UnitScale)).ToString();

            if (time.IndexOf('.') != -1)
            {
                time = time.Substring(0, time.LastIndexOf('.'));//剪掉小数部分
            }
            return time;
        }
    }
}
