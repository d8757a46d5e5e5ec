/*
 * Wraps a schedule record, exposing its weekdays and time of day and rendering it as text.
 * ToString shows either a single date or a list of weekday names, followed by a zero-padded time.
 * Ordering compares only the time-of-day string, so dates and weekdays never affect sort order.
 */
using System;
using System.Collections.Generic;
using Syriren.Domain.V2v2;
using Syriren.V2v.Resources;
namespace Syriren.V2v.FileTask
{
 public class ScheduleTime : IComparable<ScheduleTime>, IComparable
  {
   public List<ushort> Days { get { return _schedule.Days; } }
   public ushort Hour { get { return _schedule.Hour; } }
   public ushort Minute { get { return _schedule.Minute; } }
   public ushort Second { get { return _schedule.Second; } }
   private TaskAttribute.SCHEDULE_TIME _schedule;
   public ScheduleTime(TaskAttribute.SCHEDULE_TIME scheduleTime)
    {
     this._schedule = scheduleTime;
    }
   public override string ToString()
    {
     string result = string.Empty;
     // An empty weekday list means a one-off date, and a zero year means the instant option.
     if (this.Days.Count == 0)
     {
      if (_schedule.Year == 0) return Strings.addTInstantS;
      // The year is stored as an offset from 1900 and the month counts from zero, so Year 124,
      // Month 0 gives January 2024.
      DateTime dt = new DateTime(this._schedule.Year + 1900, this._schedule.Month + 1, this._schedule.Mday);
      result += dt.ToLongDateString() + " ";
     }
     else
     {
      if (this._schedule.Days.Count == 0)
       return result;
      result += Strings.weekDay;
      foreach (ushort day in this._schedule.Days)
      {
       // Each day value must be 0 to 6 to index the name table.
       result += _dayArray[day] + " ";
      }
     }
     result += this.GetTime();
     return result;
    }
    private string GetTime()
    {
     // Zero padding keeps text order equal to time order, so "09:05:00" sorts before "10:00:00".
     return string.Format("{0}:{1}:{2}", this._schedule.Hour.ToString().PadLeft(2, '0'), this._schedule.Minute.ToString().PadLeft(2, '0'), this._schedule.Second.ToString().PadLeft(2, '0'));
    }

    public int CompareTo(ScheduleTime other)
    {
     return this.GetTime().CompareTo(other.GetTime());
    }

 #region IComparable Members

 public int CompareTo(object obj)
 {
  return this.CompareTo((ScheduleTime)obj);
 }

 #endregion
        static string[] _dayArray = new string[] { Strings.day0, Strings.day1, Strings.day2, Strings.day3, Strings.day4, Strings.day5, Strings.day6 };     
 }
}
