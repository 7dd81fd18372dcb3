/*
 * Starts an in-process service on a test server with configuration, logging, services and
 * middleware joined as a service joins them, and collects every Serilog event into one static
 * list. Start clears that list, layers the caller's settings over the defaults, runs the caller's
 * service and endpoint callbacks, and returns an already started host. Because the list is shared
 * by all tests, test parallelization is off, so one test's Start cannot clear another's events.
 */
using System.Net;
using System.Net.Sockets;
using BRINOVIO.Common.Configuration;
using BRINOVIO.Common.ErrorsHandler.Handlers;
using BRINOVIO.Common.ErrorsHandler.Logger;
using BRINOVIO.Common.Logger;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BRINOVIO.Common.Tests;

/// <summary>
/// A service on a test server, joined to the library as a service's startup joins it;
/// UseBrinovioSerilog also writes every event to Captured.
/// </summary>
public static class TestService
{
    /// <summary>
    /// Static so the sink, which Serilog creates with no reference to the host, can reach it; it
    /// holds only the events since the latest Start.
    /// </summary>
    public static readonly List<LogEvent> Captured = new();

    public static async Task<IHost> Start(Action<IEndpointRouteBuilder> endpoints,
        Dictionary<string, string> settings = null, Action<IServiceCollection> services = null)
    {
        Captured.Clear();
        var host = new HostBuilder().ConfigureWebHost(web =>
        {
            web.UseTestServer();
            // The second collection is added later, so a caller setting with the same key
            // overrides these defaults; Using names this assembly so the Serilog configuration
            // reader can find the Capture method that WriteTo names.
            web.ConfigureAppConfiguration(config => config.AddInMemoryCollection(new Dictionary<string, string>
            {
                ["Services:Elasticsearch:BaseUri"] = "http://127.0.0.1:9",
                ["Serilog:Using:0"] = typeof(TestService).Assembly.GetName().Name,
                ["Serilog:WriteTo:0:Name"] = nameof(Capture),
            }).AddInMemoryCollection(settings ?? new()));
            web.UseBrinovioSerilog();
            web.ConfigureServices(collection =>
            {
                collection.AddRouting().AddHttpContextAccessor();
                collection.AddAuthentication("Cookies").AddCookie("Cookies");
                collection.AddSingleton<IExceptionHandler, ExceptionHandler>();
                collection.AddTransient<IProblemDetailsLogger, ProblemDetailsLogger>();
                collection.AddTransient<UserActionsLoggerMiddleware>();
                // Runs after the defaults above, so a test's registrations come last and win
                // wherever a single service is resolved.
                services?.Invoke(collection);
            });
            // UseRouting must precede UseEndpoints; the Brinovio handlers come first so they wrap
            // the user-action middleware and every endpoint.
            web.Configure(app => app.UseBrinovioHttpHandlers()
                .UseMiddleware<UserActionsLoggerMiddleware>()
                .UseRouting()
                .UseEndpoints(endpoints));
        }).Build();
        await host.StartAsync();
        return host;
    }

    public static LoggerConfiguration Capture(this LoggerSinkConfiguration sinks) => sinks.Sink(new CaptureSink());

    private class CaptureSink : ILogEventSink
    {
        public void Emit(LogEvent logEvent)
        {
            // Serilog can emit from several request threads at once, and List is not thread-safe.
            lock (Captured)
            {
                Captured.Add(logEvent);
            }
        }
    }

    /// <summary>
    /// Returns null when the property is missing or its scalar value is null; a non-scalar property
    /// makes the cast throw InvalidCastException.
    /// </summary>
    public static string Property(this LogEvent logEvent, string name)
        => logEvent.Properties.TryGetValue(name, out var value) ? ((ScalarValue)value).Value?.ToString() : null;

    /// <summary>
    /// A port on 127.0.0.1 that nothing listens on.
    /// </summary>
    public static int ClosedPort()
    {
        // Port 0 lets the OS choose an unused port; stopping the listener frees it, leaving
        // nothing listening there.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// The identity server stand-in on 127.0.0.1, with one client, "test" / "secret".
    /// </summary>
    public static async Task<WebApplication> StartIdentityServer()
    {
        // Port 0 lets the server bind any free port, which the caller reads from Urls after start;
        // tokens last 3600 seconds.
        var server = IdentityServerStub.Build(new[]
        {
            "--urls=http://127.0.0.1:0", "--ExpiresIn=3600",
            "--Clients:0:ClientId=test", "--Clients:0:ClientSecret=secret"
        });
        await server.StartAsync();
        return server;
    }

    /// <summary>
    /// Answers every request with the Authorization header it came with.
    /// </summary>
    public class EchoAuthorizationHandler : HttpMessageHandler
    {
        /// <summary>
        /// Interpolating a null header yields an empty string, so a request without Authorization
        /// gets an empty body.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            => Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent($"{request.Headers.Authorization}")
            });
    }
}
