using Jalvavik.Monitoring.Factory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Jalvavik.Monitoring;

public static class MonitoringLogContext
{
    /// <summary>
    /// Opens a logging scope holding the pairs; log lines written until it is disposed carry them.
    /// </summary>
    public static IDisposable? PushProperties(params (string, object)[] properties)
    {
        ILogger logger = MonitoringServiceFactory.GetServiceProvider()
            .GetRequiredService<ILogger<MonitoringService>>();
        return logger.BeginScope(properties.ToDictionary(p => p.Item1, p => p.Item2));
    }
}
