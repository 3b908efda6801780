/*
 * Holds a timeout as an amount plus a unit and converts it to a TimeSpan.
 */
using System;

namespace Velrirex.Robot.Common.Models
{
    public class TimeoutSetting
    {
        public int TotalSpan { get; set; }

        public Type SpanType { get; set; }

        public enum Type
        {
            Second ,
            Minute ,
            Hour ,
            Seconds = Second,
            Minutes = Minute,
            Hours = Hour
        }

        public TimeSpan ToTimeSpan()
        {
            // Plural aliases share values, so Minutes matches case Minute. TotalSpan 90 with
            // Minute gives 1 hour 30 minutes, and any undefined unit value throws
            // ArgumentException.
            switch (SpanType)
            {
                case Type.Hour:
                    return new TimeSpan(TotalSpan, 0, 0);
                case Type.Minute:
                    return new TimeSpan(0, TotalSpan, 0);
                case Type.Second:
                    return new TimeSpan(0, 0, TotalSpan);
                default:
                    throw new ArgumentException("SpanType");
            }
        }
    }
}
