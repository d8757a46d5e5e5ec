/*
 * Holds one message text together with its Syriren.Log.LogType, so both travel as a single item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Syriren
{
    public class MsgBoxItem
    {
        private string _message;
        private Syriren.Log.LogType _type;

        public string Message { get { return _message; } set { _message = value; } }
        public Syriren.Log.LogType Type { get { return _type; } set { _type = value; } }

        /// <summary>
        /// Stores both arguments through the properties as given, with no check, so a null or empty
        /// message is kept unchanged.
        /// </summary>
        public MsgBoxItem(string m, Syriren.Log.LogType t)
        {
            Message = m;
            Type = t;
        }
    }
}
