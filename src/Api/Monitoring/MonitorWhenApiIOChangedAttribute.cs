/*
 * Data-free marker, allowed once per method or class; only its presence carries meaning.
 */
using System;
namespace Jalvavik.Api.Monitoring
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = false)]
    public class MonitorWhenApiIOChangedAttribute : Attribute
    {
        public MonitorWhenApiIOChangedAttribute()
        {

        }
    }
}
