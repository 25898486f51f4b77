/*
 * Collects sinks and forwards both configuration phases to them in the order they were added.
 * AddSink returns the same options so calls chain. A sink added twice is configured twice, and
 * with no sinks both phases do nothing.
 */
using Jalvavik.Monitoring.Abstract;
using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Monitoring.Dependency;

public class MonitoringServiceOptions
{
    private readonly List<IMonitoringSink> _sinks = new List<IMonitoringSink>();

    public MonitoringServiceOptions AddSink(IMonitoringSink sink)
    {
        _sinks.Add(sink);
        return this;
    }

    public void ConfigureForServices(IServiceCollection services)
    {
        foreach (IMonitoringSink sink in _sinks)
        {
            sink.ConfigureForServices(services);
        }
    }

    public void ConfigureForBuiltServices(IServiceProvider services)
    {
        foreach (IMonitoringSink sink in _sinks)
        {
            sink.ConfigureForBuiltServices(services);
        }
    }
}
