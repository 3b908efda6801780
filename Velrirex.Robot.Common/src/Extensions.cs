using Velrirex.Robot.Common.Enums;
using System;

namespace Velrirex.Robot.Common
{
    public static class Extensions
    {
        /// <summary>
        /// 时间到 毫秒时间戳 转化 
        /// </summary>
        /// <param name="date"></param>
        /// <param name="withMilliseconds"></param>
        /// <returns></returns>
        public static long ToTimeStamp(this DateTime date, bool withMilliseconds = true)
        {
            // The date is converted to UTC before the epoch offset is taken, and the result is
            // truncated, so 1.5 s becomes 1.
            TimeSpan ts = date.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            if (withMilliseconds)
            {
                return (long)ts.TotalMilliseconds;
            }
            return (long)ts.TotalSeconds;
        }
    }
}
