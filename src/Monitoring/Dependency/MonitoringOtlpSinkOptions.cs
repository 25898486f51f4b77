/*
 * Optional hooks that let callers extend the trace and metric providers before OTLP export.
 */
using OpenTelemetry.Metrics;
using OpenTelemetry.Trace;

namespace Jalvavik.Monitoring.Dependency;

public class MonitoringOtlpSinkOptions
{
    public Action<TracerProviderBuilder>? ConfigureTracerProvider { get; set; }

    public Action<MeterProviderBuilder>? ConfigureMeterProvider { get; set; }
}
