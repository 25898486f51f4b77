/*
 * A sink registers services first, then acts on the built provider.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Jalvavik.Monitoring.Abstract;

public interface IMonitoringSink
{
    void ConfigureForServices(IServiceCollection services);

    void ConfigureForBuiltServices(IServiceProvider services);
}
