/*
 * Wires monitoring into an ASP.NET Core app in two phases. AddApiMonitoring registers the options
 * delegate with the options system and also runs it once on a local instance, so
 * ConfigureForServices can add services before the container is built. UseApiMonitoring must run
 * after the app is built: it hands the finished provider to MonitoringServiceFactory and resolves
 * the same options to finish setup against the built services.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Jalvavik.Monitoring;
using Jalvavik.Monitoring.Abstract;
using Jalvavik.Monitoring.Dependency;
using Jalvavik.Monitoring.Factory;

namespace Jalvavik.Api.Monitoring.Dependency;

public static class ApiMonitoringInjectorExtension
{
    public static WebApplicationBuilder AddApiMonitoring(this WebApplicationBuilder builder,
        Action<MonitoringServiceOptions> options)
    {
        if (options == null)
        {
            throw new InvalidOperationException(nameof(options));
        }

        builder.Services.Configure(options);

        // The delegate therefore runs twice, once on this local copy and again when
        // IOptions<MonitoringServiceOptions> is first resolved.
        MonitoringServiceOptions serviceOptions = new MonitoringServiceOptions();
        options(serviceOptions);

        serviceOptions.ConfigureForServices(builder.Services);
        
        builder.Services.AddSingleton<IMonitoringService, MonitoringService>();
        builder.Services.AddSingleton(typeof(IMonitoringService<>), typeof(MonitoringService<>));

        return builder;
    }

    public static WebApplication UseApiMonitoring(this WebApplication app)
    {
        MonitoringServiceFactory.SetServiceProvider(app.Services);

        var options = app.Services.GetRequiredService<IOptions<MonitoringServiceOptions>>();
        options.Value.ConfigureForBuiltServices(app.Services);

        return app;
    }
}
