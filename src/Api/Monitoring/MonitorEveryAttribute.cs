using System;
namespace Jalvavik.Api.Monitoring
{
    /// <summary>
    /// Only one per method, so a method cannot combine a time span with a call count.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class MonitorEveryAttribute : Attribute
    {
        /// <summary>
        /// Each constructor sets just one field; the other keeps its default, zero span or zero
        /// times.
        /// </summary>
        private readonly TimeSpan _span;
        private readonly int _times;
        /// <summary>
        /// Monitor information in any specified amount of time (so only once during this time-period will be stored).
        /// </summary>
        /// <param name="span">time period as "d.hh:mm:ss" (in minutes, hours or days), e.g. "00:05:00"</param>
        public MonitorEveryAttribute(string span)
        {
            this._span = TimeSpan.Parse(span, System.Globalization.CultureInfo.InvariantCulture);
        }
        /// <summary>
        /// Monitor information after every number of api calls
        /// </summary>
        /// <param name="times">number of times (0, 1, 2, 3, 4, 5, ...)</param>
        public MonitorEveryAttribute(int times)
        {
            this._times = times;
        }
    }
}
