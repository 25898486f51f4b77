/*
 * Adds ASP.NET Core request tracing and metrics to the OTLP sink by wrapping the sink options'
 * provider-configuration delegates, then registers the sink on the monitoring options.
 */
using Jalvavik.Monitoring.Abstract;
using Jalvavik.Monitoring.Dependency;
using OpenTelemetry.Instrumentation.AspNetCore;
using OpenTelemetry.Metrics;
using OpenTelemetry.Trace;

namespace Jalvavik.Monitoring.OpenTelemetry.Dependency;

public class ApiMonitoringOtlpSinkOptions : MonitoringOtlpSinkOptions
{
    /// <summary>
    /// When null, the ASP.NET Core instrumentation records every request; returning false for a
    /// request leaves it out of tracing.
    /// </summary>
    public Func<Microsoft.AspNetCore.Http.HttpContext, bool>? FilterRequests { get; set; }

    public ApiMonitoringOtlpSinkOptions()
    {
    }
}

public static class ApiOtlpMonitoringConfigurator
{
    public static MonitoringServiceOptions AddApiOtlpMonitoringSink(this MonitoringServiceOptions options,
        ApiMonitoringOtlpSinkOptions otlpOptions)
    {
        // The earlier delegate is captured first; reading the property inside the new lambda
        // instead would call the lambda itself and recurse.
        Action<TracerProviderBuilder>? coreProvider = otlpOptions.ConfigureTracerProvider;
        otlpOptions.ConfigureTracerProvider = traces =>
        {
            coreProvider?.Invoke(traces);
            traces.AddAspNetCoreInstrumentation(m => { m.Filter = otlpOptions.FilterRequests; });
        };

        Action<MeterProviderBuilder>? coreMeter = otlpOptions.ConfigureMeterProvider;
        otlpOptions.ConfigureMeterProvider = metrics =>
        {
            coreMeter?.Invoke(metrics);
            metrics.AddAspNetCoreInstrumentation();
        };

        // The passed options object is changed in place, so calling this twice with it wraps the
        // delegates again and adds the instrumentation once per call.
        options.AddSink(new OtlpMonitoringSink(otlpOptions));

        return options;
    }
}
