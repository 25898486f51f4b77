/*
 * Holds one process-wide service provider for static helpers; reads throw
 * InvalidOperationException until SetServiceProvider runs, and later calls replace it.
 */
namespace Jalvavik.Monitoring.Factory;

public static class MonitoringServiceFactory
{
    private static IServiceProvider? _serviceProvider;

    public static void SetServiceProvider(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
    }

    public static IServiceProvider GetServiceProvider()
    {
        return _serviceProvider
            ?? throw new InvalidOperationException("UseApiMonitoring has not been called.");
    }
}
