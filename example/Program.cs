/*
 * Sample web app that adds API monitoring through an OTLP sink, printing traces to the console as
 * well and leaving /health requests out of monitoring.
 */
using Jalvavik.Api.Monitoring;
using Jalvavik.Api.Monitoring.Dependency;
using Jalvavik.Monitoring.OpenTelemetry.Dependency;
using Microsoft.AspNetCore.Mvc;
using OpenTelemetry.Trace;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers();
builder.AddApiMonitoring(options => options.AddApiOtlpMonitoringSink(new ApiMonitoringOtlpSinkOptions
{
    ConfigureTracerProvider = traces => traces.AddConsoleExporter(),
    FilterRequests = context => context.Request.Path != "/health"
}));

WebApplication app = builder.Build();
// Must run after Build, since the factory reports UseApiMonitoring as not called until the shared
// provider is set.
app.UseApiMonitoring();
app.MapControllers();
app.MapGet("/health", () => "ok");
app.Run();

public class ExampleController(ILogger<ExampleController> logger) : ControllerBase
{
    [HttpGet("/orders")]
    [MonitorQueryParams(new[] { "customer" })]
    public string Orders()
    {
        logger.LogInformation("Listing orders");
        return "orders";
    }

    [HttpGet("/search")]
    [MonitorQueryString]
    public string Search()
    {
        logger.LogInformation("Searching");
        return "results";
    }
}
