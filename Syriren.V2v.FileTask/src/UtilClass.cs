/*
 * Static helpers that convert between seconds counted from BaseTime, taken as UTC, and local
 * DateTime values or display strings, format durations, and parse size and speed text such as
 * "1.5MB" or "2kb/s" into bytes. The int overloads reject negative seconds and then reuse the uint
 * versions.
 */
using System;

namespace Syriren.V2v.FileTask
{
    public static class UtilClass
    {
        /// <summary>
        /// Its Kind is Unspecified, which ToLocalTime treats as UTC, so results are shifted from
        /// UTC to local time.
        /// </summary>
        public static readonly DateTime BaseTime = new DateTime(1970, 1, 1);
        /// <summary>
        /// Ticks per second, since a TimeSpan tick is 100 ns.
        /// </summary>
        public static readonly long UnitScale = 10000000L;

        /// <summary>
        /// E.g. 3661 is one hour, one minute and one second past BaseTime in UTC, returned as a
        /// local long time string without the date; the uint times long product is computed in
        /// long, so it cannot overflow uint.
        /// </summary>
        public static string v2vTimeToString(uint tSeconds)
        {
            DateTime t = BaseTime + new TimeSpan(tSeconds * UnitScale);
            t = t.ToLocalTime();
            return t.ToLongTimeString();
        }

        /// <summary>
        /// Negative input returns null instead of wrapping to a large uint.
        /// </summary>
        public static string v2vTimeToString(int tSeconds)
        {
            if (tSeconds < 0) return null;
            return v2vTimeToString((uint)tSeconds);
        }

        public static DateTime v2vTimeToSysTime(uint tSeconds)
        {
            return (BaseTime + new TimeSpan(tSeconds * UnitScale)).ToLocalTime();
        }

        /// <summary>
        /// Negative input returns default(DateTime), which is DateTime.MinValue.
        /// </summary>
        public static DateTime v2vTimeToSysTime(int tSeconds)
        {
            if (tSeconds<0 ) return new DateTime();
            return v2vTimeToSysTime((uint)tSeconds);
        }

        /// <summary>
        /// Inverse of v2vTimeToSysTime: converts to UTC (an Unspecified kind counts as local),
        /// returns -1 before BaseTime and drops fractional seconds, so 90.7 s after BaseTime gives
        /// 90.
        /// </summary>
        public static int sysTimeTov2vTime(DateTime sysTime)
        {
            if (sysTime.ToUniversalTime() < BaseTime) return -1;
            int seconds = (int)(sysTime.ToUniversalTime() - BaseTime).TotalSeconds;
            return seconds < 0 ? -1 : seconds;
        }

        /// <summary>
        /// A full day or more shows as the "99:99:99" cap; shorter spans use TimeSpan's hh:mm:ss
        /// form, e.g. 3725 gives "01:02:05", with anything after the last '.' cut off.
        /// </summary>
        public static string intervalToString(uint tSeconds)
        {
            if (tSeconds >= 3600 * 24) return "99:99:99";
            string ret = (new TimeSpan(tSeconds * UnitScale)).ToString();
            if (ret.IndexOf('.') != -1)
            {
                ret = ret.Substring(0, ret.LastIndexOf('.'));
            }
            return ret;
        }

        /// <summary>
        /// Finds the first number directly followed by a unit in the lowercased text and scales it
        /// by powers of 1024, so "1.5MB" gives 1.5 * 1048576 = 1572864; text with no such match,
        /// such as "1.5 MB" with a space, returns 0.
        /// </summary>
        public static double StrSize2Byte(string size) //convert size with unit to bytes
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(\d+(?:[.]\d+)?)(b|(?:kb)|(?:mb)|(?:gb)|(?:tb))");
            System.Text.RegularExpressions.Match match = regex.Match(size.ToLower());
            double bytes;
            if (match.Success)
            {
                string number = match.Groups[1].ToString();
                string unit = match.Groups[2].ToString();
                double value = double.Parse(number);
                double power = 0;
                switch (unit)
                {
                    case "b":
                        power = 0;
                        break;
                    case "kb":
                        power = 1;
                        break;
                    case "mb":
                        power = 2;
                        break;
                    case "gb":
                        power = 3;
                        break;
                    case "tb":
                        power = 4;
                        break;
                    default:
                        throw new ArgumentException("strSize2Byte : Unit Error");
                }
                bytes = value * Math.Pow(1024,power) ;
            }
            else 
            {
                bytes = 0;
            }

            return bytes;
        }

        /// <summary>
        /// Same as StrSize2Byte, but the unit must be followed by "/s", so "2KB/s" gives 2048 and a
        /// bare "2KB" gives 0.
        /// </summary>
        public static double strSpeed2Byte(string speed) //convert speed with unit to bytes per second
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"(\d+(?:[.]\d+)?)(b|(?:kb)|(?:mb)|(?:gb)|(?:tb))[/]s");
            System.Text.RegularExpressions.Match match = regex.Match(speed.ToLower());
            double bytes;
            if (match.Success)
            {
                string number = match.Groups[1].ToString();
                string unit = match.Groups[2].ToString();
                double value = double.Parse(number);
                double power = 0;
                switch (unit)
                {
                    case "b":
                        power = 0;
                        break;
                    case "kb":
                        power = 1;
                        break;
                    case "mb":
                        power = 2;
                        break;
                    case "gb":
                        power = 3;
                        break;
                    case "tb":
                        power = 4;
                        break;
                    default:
                        throw new Exception("strSpeed2Byte : Unit Error");
                }
                bytes = value * Math.Pow(1024, power);
            }
            else
            {
                bytes = 0;
            }

            return bytes;
        }
    }
}
