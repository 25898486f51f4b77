/*
 * Registers OpenTelemetry tracing, metrics and logging with OTLP exporters during service
 * registration, then resolves the tracer and meter providers once the container is built.
 */
using Jalvavik.Monitoring.Abstract;
using Jalvavik.Monitoring.Dependency;
using Microsoft.Extensions.DependencyInjection;
using OpenTelemetry;
using OpenTelemetry.Logs;
using OpenTelemetry.Metrics;
using OpenTelemetry.Trace;

namespace Jalvavik.Monitoring.OpenTelemetry;

/// <summary>
/// Exports traces, metrics and logs over OTLP to where the OTEL_EXPORTER_OTLP_* settings point.
/// </summary>
public class OtlpMonitoringSink : IMonitoringSink
{
    private readonly MonitoringOtlpSinkOptions _options;

    public OtlpMonitoringSink(MonitoringOtlpSinkOptions options)
    {
        _options = options;
    }

    public void ConfigureForServices(IServiceCollection services)
    {
        services.AddOpenTelemetry()
            .WithTracing(traces =>
            {
                // Caller hooks run before the OTLP exporter is added, so extra sources or
                // exporters sit beside it; a null hook is skipped.
                _options.ConfigureTracerProvider?.Invoke(traces);
                traces.AddOtlpExporter();
            })
            .WithMetrics(metrics =>
            {
                _options.ConfigureMeterProvider?.Invoke(metrics);
                metrics.AddOtlpExporter();
            })
            // Scopes carry MonitoringLogContext's pairs onto each log record.
            .WithLogging(logs => logs.AddOtlpExporter(), logOptions => logOptions.IncludeScopes = true);
    }

    public void ConfigureForBuiltServices(IServiceProvider services)
    {
        // Resolving the providers creates them now, so collection starts at startup instead of
        // waiting for a first consumer.
        services.GetRequiredService<TracerProvider>();
        services.GetRequiredService<MeterProvider>();
    }
}
