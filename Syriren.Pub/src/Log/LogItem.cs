/*
 * Holds one log entry, a message with its type and level, all set by the constructor and
 * changeable afterwards.
 */
using System;



namespace Syriren.Log
{
   public  class LogItem
    {
       public string Message { get; set; }
       public LogType Type { get; set; }
       public LogLevel Level { get; set; }

       public LogItem(string m, LogType t,LogLevel l) {
           Message = m;
           Type = t;
           Level = l;
       }
    }
}
