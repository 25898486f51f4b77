/*
 * Static holder of one process-wide, thread-safe map from string keys to untyped values.
 */
using System.Collections.Concurrent;
namespace Jalvavik.Api.Monitoring
{
    public static class MonitoringFilterHandler
    {
        private static ConcurrentDictionary<string, object> _filterConditions = new ConcurrentDictionary<string, object>();
    }
}
