/*
 * Extension method that converts a DateTime to milliseconds since the Unix epoch, with the epoch
 * first shifted into the machine's local time zone.
 */
using System;
using Newtonsoft.Json.Linq;

namespace RenderClient
{
    public static class Extension
    {
        /// <summary>
        /// ToUnixTime 时间戳计算
        /// </summary>
        /// <param name="nowTime"></param>
        /// <returns></returns>
        public static Int64 ToUnixTime(this DateTime nowTime)
        {
            DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1, 0, 0, 0, 0));
            // Fractional milliseconds round half away from zero.
            return (Int64)Math.Round((nowTime - startTime).TotalMilliseconds, MidpointRounding.AwayFromZero);
        }
    }
}
