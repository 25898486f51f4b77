/*
 * Writes tag pairs onto the ambient Activity, and exposes a static Instance that resolves the
 * registered IMonitoringService from the shared provider.
 */
using System.Diagnostics;
using Jalvavik.Monitoring.Abstract;
using Jalvavik.Monitoring.Factory;
using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Monitoring;

public class MonitoringService : IMonitoringService
{
    public static IMonitoringService Instance =>
        MonitoringServiceFactory.GetServiceProvider().GetRequiredService<IMonitoringService>();

    public void AddTraceTags(params (string, object)[] tags)
    {
        foreach ((string key, object value) in tags)
        {
            // With no current activity, such as outside a traced request, each tag is dropped
            // without error.
            Activity.Current?.SetTag(key, value);
        }
    }
}

public class MonitoringService<T> : MonitoringService, IMonitoringService<T>
{
}
