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
            // DateTime.Kind is ignored, so a local time gives an epoch offset that is shifted by
            // the UTC offset. Convert.ToInt64 rounds instead of truncating, so 1.5 s becomes 2.
            TimeSpan ts = date - new DateTime(1970, 1, 1);
            if (withMilliseconds)
            {
                return Convert.ToInt64(ts.TotalMilliseconds);
            }
            return Convert.ToInt64(ts.TotalSeconds);
        }
    }
}
