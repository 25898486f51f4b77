/*
 * Contract for adding tag pairs to the current trace, with a generic form.
 */
namespace Jalvavik.Monitoring.Abstract;

public interface IMonitoringService
{
    void AddTraceTags(params (string, object)[] tags);
}

public interface IMonitoringService<T> : IMonitoringService
{
}
