/*
 * Parses time-of-day text. Three anchored patterns are tried in turn: hour only, hour and minute,
 * then hour, minute and second, each part one or two digits with optional colons. The numbers are
 * range-checked and formatted as HH:MM:SS. All overloads call the five-argument version.
 */
using System.Text.RegularExpressions;


namespace Syriren.V2v.FileTask
{
    public class TextTime
    {
        #region Defines
        private static Regex rexH = new Regex(@"^(\d\d?)$");
        private static Regex rexHM = new Regex(@"^(\d\d?)[:]?(\d\d?)$");
        /// <summary>
        /// Greedy groups take two digits when they can: "123" fails rexH, then rexHM reads "12" and
        /// "3", and "12345" needs rexHMS, giving 12, 34 and 5.
        /// </summary>
        private static Regex rexHMS = new Regex(@"^(\d\d?)[:]?(\d\d?)[:]?(\d\d?)$");
        #endregion

        #region Static Methods
        public static bool IsValid(string text)
        {
            int hour, min, sec;
            string formattedText;
            return IsValid(text, out hour, out min, out sec, out formattedText);
        }
        public static bool IsValid(string text, out string formattedText)
        {
            int hour, min, sec;
            return IsValid(text, out hour, out min, out sec, out formattedText);
        }
        /// <summary>
        /// Check the input string is time type
        /// </summary>
        public static bool IsValid(string text, out int hour, out int min, out int sec)
        {
            string formattedText;
            return IsValid(text, out hour, out min, out sec,out formattedText);
        }
        /// <summary>
        /// Check the input string is time type
        /// return :  formattedText - format as "HH:MM:SS"
        /// </summary>
        public static bool IsValid(string text,out int hour,out int min,out int sec , out string formattedText)
        {
            // Outputs are assigned first so that every early return leaves zeros and an empty
            // string; a null text makes Regex.Match throw.
            hour = min = sec = 0;
            formattedText = string.Empty;


            Match mH = rexH.Match(text);
            if (mH.Success)
            {
                // A group holds at most two digits, so int.Parse cannot overflow here.
                hour = int.Parse(mH.Groups[1].Value);
            }
            else
            {
                Match mHM = rexHM.Match(text);
                if (mHM.Success)
                {
                    hour = int.Parse(mHM.Groups[1].Value);
                    min = int.Parse(mHM.Groups[2].Value);
                }
                else
                {
                    Match mHMS = rexHMS.Match(text);
                    if (mHMS.Success)
                    {
                        hour = int.Parse(mHMS.Groups[1].Value);
                        min = int.Parse(mHMS.Groups[2].Value);
                        sec = int.Parse(mHMS.Groups[3].Value);
                    }
                    else
                        return false;
                }


            }
            // A value such as "25" or "9:75" matches a pattern but fails this range check; "7"
            // passes and becomes "07:00:00".
            if (hour >= 0 && hour <= 23 && min >= 0 && min <= 59 && sec >= 0 && sec <= 59)
            {
                formattedText = string.Format("{0:D2}:{1:D2}:{2:D2}", hour, min, sec);
                return true;
            }
            else
            {
                // Cleared again on failure so callers never receive out-of-range numbers, while
                // formattedText stays empty.
                hour = min = sec = 0;
                return false;
            }
        }
        #endregion
    }
}
