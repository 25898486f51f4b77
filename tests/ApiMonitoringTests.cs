/*
 * Integration tests that host the monitoring stack on an in-process test server, capture spans in
 * memory and catch OTLP exports on a local HTTP listener. RunAsync builds the app, sends the given
 * paths, then tears it down before assertions read _spans and _received. The tests cover
 * registration and null-option rejection, the two query attributes, and OTLP export with request
 * filtering.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using Jalvavik.Api.Monitoring;
using Jalvavik.Api.Monitoring.Dependency;
using Jalvavik.Monitoring.Abstract;
using Jalvavik.Monitoring.OpenTelemetry.Dependency;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using OpenTelemetry.Trace;
using Xunit;

namespace Jalvavik.Monitoring.Tests;

public class TestController(ILogger<TestController> logger) : ControllerBase
{
    [HttpGet("/params")]
    [MonitorQueryParams(new[] { "a" })]
    public void Params() => logger.LogInformation("params");

    [HttpGet("/string")]
    [MonitorQueryString]
    public void String() => logger.LogInformation("string");
}

public class ApiMonitoringTests
{
    /// <summary>
    /// Spans from the app under test, fed by the in-memory exporter.
    /// </summary>
    private readonly List<Activity> _spans = new List<Activity>();
    /// <summary>
    /// Bodies of OTLP posts, each prefixed with its signal name; a concurrent bag because the
    /// listener's handlers may run in parallel.
    /// </summary>
    private readonly ConcurrentBag<string> _received = new ConcurrentBag<string>();

    // Builds an app as a user does, exporting to a loopback OTLP listener, and disposes it so that
    // every signal is flushed.
    private async Task RunAsync(params string[] paths)
    {
        await using WebApplication collector = WebApplication.Create();
        // Port 0 lets the OS pick a free port; the bound address is read back from Urls once
        // started.
        collector.Urls.Add("http://127.0.0.1:0");
        // OTLP over HTTP posts to /v1/traces, /v1/metrics and /v1/logs, so the route value names
        // the signal that Received matches on.
        collector.MapPost("/v1/{signal}", async (string signal, HttpRequest request) =>
            _received.Add(signal + await new StreamReader(request.Body).ReadToEndAsync()));
        await collector.StartAsync();

        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        // The standard exporter settings aim every signal at the listener; http/protobuf is needed
        // because the listener exposes plain HTTP routes, not gRPC.
        builder.Configuration["OTEL_EXPORTER_OTLP_ENDPOINT"] = collector.Urls.First();
        builder.Configuration["OTEL_EXPORTER_OTLP_PROTOCOL"] = "http/protobuf";
        builder.Services.AddControllers().AddApplicationPart(typeof(TestController).Assembly);
        builder.AddApiMonitoring(options => options.AddApiOtlpMonitoringSink(new ApiMonitoringOtlpSinkOptions
        {
            ConfigureTracerProvider = traces => traces.AddInMemoryExporter(_spans),
            FilterRequests = context => context.Request.Path != "/skip"
        }));
        WebApplication app = builder.Build();
        app.UseApiMonitoring();
        app.MapControllers();
        app.MapGet("/skip", () => "ok");
        // The test server has to be started before GetTestClient can send requests.
        await app.StartAsync();
        foreach (string path in paths)
        {
            (await app.GetTestClient().GetAsync(path)).EnsureSuccessStatusCode();
        }
        await app.DisposeAsync();
        // The listener's own POSTs are traced too.
        _spans.RemoveAll(span => span.DisplayName.StartsWith("POST"));
    }

    /// <summary>
    /// Matches a capture by signal prefix and body substring, e.g. Received("logs", "req.query.a")
    /// looks for a log export carrying that key.
    /// </summary>
    private bool Received(string signal, string text) => _received.Any(r => r.StartsWith(signal) && r.Contains(text));

    [Fact]
    public async Task AddApiMonitoringRegistersServicesAndRejectsNullOptions()
    {
        // Expects a null configure callback to throw InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => WebApplication.CreateBuilder().AddApiMonitoring(null!));

        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        // An empty callback adds no sink, yet Instance and the generic service must still resolve
        // after UseApiMonitoring.
        builder.AddApiMonitoring(options => { });
        await using WebApplication app = builder.Build();
        app.UseApiMonitoring();
        Assert.IsType<MonitoringService>(MonitoringService.Instance);
        Assert.NotNull(app.Services.GetService<IMonitoringService<ApiMonitoringTests>>());
    }

    [Fact]
    public async Task QueryParamsPutsOnlyChosenParamsOnSpanAndLogs()
    {
        // Only a is listed in the attribute, so b must be absent from both the span tag and the
        // exported logs.
        await RunAsync("/params?a=1&b=2");

        Activity span = Assert.Single(_spans);
        Assert.Equal("1", span.GetTagItem("http.request.query.a")?.ToString());
        Assert.Null(span.GetTagItem("http.request.query.b"));
        Assert.True(Received("logs", "req.query.a"));
        Assert.False(Received("logs", "req.query.b"));
    }

    [Fact]
    public async Task QueryStringPutsWholeQueryOnSpanAndLogs()
    {
        await RunAsync("/string?x=1");

        // The whole raw query string, leading question mark included, lands under one req.query
        // tag.
        Assert.Equal("?x=1", Assert.Single(_spans).GetTagItem("req.query")?.ToString());
        Assert.True(Received("logs", "req.query"));
    }

    [Fact]
    public async Task OtlpSinkExportsTracesAndMetricsAndSkipsFilteredRequests()
    {
        // /skip goes first and is filtered out, leaving only the /params span, while traces and
        // the request duration metric still reach the listener.
        await RunAsync("/skip", "/params?a=1");

        Assert.Equal("/params", Assert.Single(_spans).GetTagItem("url.path"));
        Assert.True(Received("traces", "http.request.query.a"));
        Assert.True(Received("metrics", "http.server.request.duration"));
    }
}
