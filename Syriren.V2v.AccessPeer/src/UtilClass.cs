/*
 * Converts between seconds counted from 1970-01-01 and local DateTime values or time-of-day
 * strings, formats intervals shorter than a day, and parses size or speed text such as "1.5mb" or
 * "10kb/s" into bytes. The time helpers share BaseTime and UnitScale, and each signed overload
 * rejects negatives before calling its unsigned twin. Both parsers use the same regex, then scale
 * the number by a power of 1024 picked from the unit.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Syriren.V2v.AccessPeer
{
    public static class UtilClass
    {
        /// <summary>
        /// Its kind is Unspecified, so ToLocalTime treats sums built on it as UTC, while
        /// ToUniversalTime treats the input as local.
        /// </summary>
        public static readonly DateTime BaseTime = new DateTime(1970, 1, 1);
        /// <summary>
        /// Ticks per second: 10,000,000 ticks of 100 ns each.
        /// </summary>
        public static readonly Int64 UnitScale = 10000000;
        public static string v2vTimeToString(uint tSeconds)
        {
            // uint times Int64 is computed as Int64, so even uint.MaxValue seconds stays in range.
            DateTime time = BaseTime + new TimeSpan(tSeconds * UnitScale);
            time = time.ToLocalTime();
            return time.ToLongTimeString();
        }

        public static string v2vTimeToString(int tSeconds)
        {
            // Returns null instead of letting the cast turn a negative into a huge uint.
            if (tSeconds < 0)
                return null;
            return v2vTimeToString((uint)tSeconds);
        }

        public static DateTime v2vTimeToSysTime(uint tSeconds)
        {
            return (BaseTime + new TimeSpan(tSeconds * UnitScale)).ToLocalTime();
        }

        public static DateTime v2vTimeToSysTime(int tSeconds)
        {
            // Negative input yields 0001-01-01, which callers must check for.
            if (tSeconds < 0)
                return default(DateTime);
            return v2vTimeToSysTime((uint)tSeconds);
        }

        public static int sysTimeTov2vTime(DateTime sysTime)
        {
            // The input is taken as a local time and compared with the epoch in UTC, each date with
            // its own offset.
            if (sysTime.ToUniversalTime() < BaseTime)
                return -1;
            // The cast truncates fractions, so 1.9 s past the epoch gives 1.
            int second = (int)(sysTime.ToUniversalTime() - BaseTime).TotalSeconds;
            return ((second < 0) ? -1 : second);
        }

        public static string intervalToString(uint tSeconds)
        {
            // A span of a day or more would gain a day part in ToString, so a fixed placeholder is
            // returned instead.
            if (tSeconds >= 24 * 60 * 60)
                return "99:99:99";
            TimeSpan span = new TimeSpan(tSeconds * UnitScale);
            string Ret = span.ToString();
            // Cutting at the last '.' drops any fraction; 3725 s gives "01:02:05".
            if (Ret.IndexOf('.') != -1)
            {
                Ret = Ret.Substring(0, Ret.LastIndexOf('.'));
            }
            return Ret;
        }

        public static double StrSize2Byte(string size)
        {
            size = size.ToLower();
            double Ret;
            // Unanchored, so the first match anywhere counts; a space between number and unit, as
            // in "2 mb", gives no match. "2.5gb" gives 2.5 × 1024^3 = 2684354560.
            Regex regexSizeText = new Regex(@"(\d+(?:[.]\d+)?)(b|(?:kb)|(?:mb)|(?:gb)|(?:tb))");
            Match match = regexSizeText.Match(size);
            if (match.Success)
            {
                string sizeNum = match.Groups[1].ToString();
                string sizeUnit = match.Groups[2].ToString();

                // Invariant culture keeps '.' as the decimal separator in any locale.
                double dSizeNum = double.Parse(sizeNum, CultureInfo.InvariantCulture);
                double power = 0;
                switch (sizeUnit)
                {
                    case "b": // byte
                        power = 0;
                        break;
                    case "kb": // kilo byte
                        power = 1;
                        break;
                    case "mb": // mega byte
                        power = 2;
                        break;
                    case "gb": // giga byte
                        power = 3;
                        break;
                    case "tb": // tira byte
                        power = 4;
                        break;
                    default:
                        // The regex captures only these five units, so this branch is not reached
                        // by matched text.
                        throw new ArgumentException("strSize2Byte : Unit Error");
                }

                Ret = dSizeNum * Math.Pow(1024, power);
            }
            else
            {
                // Unmatched text yields 0 rather than an exception.
                Ret = 0;
            }

            return Ret;
        }

        public static double strSpeed2Byte(string speed)
        {
            speed = speed.ToLower();
            double Ret;
            // "/s" must directly follow the unit: "10kb/s" gives 10240, while "10kb" gives 0.
            Regex regexSizeText = new Regex(@"(\d+(?:[.]\d+)?)(b|(?:kb)|(?:mb)|(?:gb)|(?:tb))[/]s");
            Match match = regexSizeText.Match(speed);
            if (match.Success)
            {
                string sizeNum = match.Groups[1].ToString();
                string sizeUnit = match.Groups[2].ToString();

                double dSizeNum = double.Parse(sizeNum, CultureInfo.InvariantCulture);
                double power = 0;
                switch (sizeUnit)
                {
                    case "b": // byte
                        power = 0;
                        break;
                    case "kb": // kilo byte
                        power = 1;
                        break;
                    case "mb": // mega byte
                        power = 2;
                        break;
                    case "gb": // giga byte
                        power = 3;
                        break;
                    case "tb": // tira byte
                        power = 4;
                        break;
                    default:
                        throw new Exception("strSpeed2Byte : Unit Error");
                }

                Ret = dSizeNum * Math.Pow(1024, power);
            }
            else
            {
                Ret = 0;
            }

            return Ret;
        }
    }
}
