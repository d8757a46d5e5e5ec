/*
 * Converts between counts of seconds since the start of 1970 and local DateTime values or
 * time-of-day strings, formats short second counts as hh:mm:ss, and fills arrays with random
 * integers. The int overloads reject negatives and forward to the uint ones; Basic repeats the
 * same epoch conversion with double and long seconds.
 */
using System;
using System.Threading;

namespace Syriren
{
    public class TimeHelper
    {
        public static readonly DateTime BaseTime = new DateTime(1970, 1, 1);
        /// <summary>
        /// Ticks per second, so seconds times UnitScale gives a TimeSpan; the product is a long, so
        /// a large uint does not overflow.
        /// </summary>
        public static readonly long UnitScale = (long)TimeSpan.TicksPerSecond;

        public static string v2vTimeToString(uint tSeconds)
        {
            // BaseTime has unspecified kind, which ToLocalTime treats as UTC; example: 3600 is
            // 01:00:00 UTC on 1 January 1970, then shown in local time.
            DateTime time = TimeHelper.BaseTime + new TimeSpan(tSeconds * UnitScale);
            time = time.ToLocalTime();           
            return time.ToLongTimeString();
        }

        public static string v2vTimeToString(int tSeconds)
        {
            if (tSeconds < 0) return null;
            return v2vTimeToString((uint)tSeconds);
        }

        public static DateTime v2vTimeToSysTime(uint tSeconds)
        {
            return (TimeHelper.BaseTime + new TimeSpan(tSeconds * UnitScale)).ToLocalTime();
        }

        public static DateTime v2vTimeToSysTime(int tSeconds)
        {
            if (tSeconds < 0) return default(DateTime);
            return v2vTimeToSysTime((uint)tSeconds);
        }

        public static int sysTimeTov2vTime(DateTime sysTime)
        {
            // The time is compared in UTC with its own offset, so that it matches the local times
            // made by v2vTimeToSysTime.
            if (sysTime.ToUniversalTime() < TimeHelper.BaseTime) return -1;
            int v2vT = (int)(sysTime.ToUniversalTime() - TimeHelper.BaseTime).TotalSeconds;
            return v2vT < 0 ? -1 : v2vT;
        }

        /// <summary>
        /// Values of one day or more return the fixed text 99:99:99; otherwise 3725 gives 01:02:05.
        /// </summary>
        public static string intervalToString(uint tSeconds)
        {
            if (tSeconds >= 86400)
            {
                return "99:99:99";
            }
            TimeSpan span = new TimeSpan(tSeconds * UnitScale);
            string str = span.ToString();
            if (str.IndexOf('.') != -1)
            {
                str = str.Substring(0, str.LastIndexOf('.'));
            }
            return str;
        }

    }

    public class Basic
    {
        public static System.Threading.SynchronizationContext SyncContext;

        public static DateTime ConvertIntDateTime(double d)
        {
            DateTime datetime1 = new DateTime(0x7b2, 1, 1);
            datetime1 = datetime1.AddSeconds(d);
            return datetime1.ToLocalTime();
        }
        
        public static long ConvertDataTimeInt(DateTime d)
        {

            return (long)(d.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;
           
            
        }
   
        public static int[] GetRandom(int Num, int MinNum, int MaxNum)
        {
            Random rand = new Random(DateTime.Now.Millisecond);
            int[] RandomArray = new int[Num];

            int N = MaxNum;
            for (int i = 0; i < Num; i++)
            {
                // rand.Next excludes its upper bound, so with MinNum 0 and MaxNum 10 each value is
                // 0 to 8; the seed is the current millisecond, so two calls in the same
                // millisecond return the same array.
                RandomArray[i] = rand.Next(MinNum, N - 1);
            }
            return RandomArray;

        }
    } 
}
