/*
 * Tests the Serilog-based logging of a test service: trace and span ids on request events, output
 * to the console, a daily file and a span sent to the tracer endpoint, and trace ids that stay per
 * request under concurrency. It also covers the Elasticsearch index name, journal loggers that tag
 * events and get past the BRINOVIO level override, and the start and finish events of each user
 * action. StartService maps endpoints that log, throw, or log many times, and passes extra
 * settings to TestService.Start.
 */
using System.Diagnostics;
using System.Net;
using BRINOVIO.Common.Logger;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using Serilog.Events;

namespace BRINOVIO.Common.Tests;

public class LoggingTests
{
    private static Task<Microsoft.Extensions.Hosting.IHost> StartService(Dictionary<string, string> settings = null)
        => TestService.Start(endpoints =>
        {
            endpoints.MapGet("/log", (ILogger<LoggingTests> logger) => logger.LogInformation("Внутри запроса"));
            endpoints.MapGet("/denied", string () => throw new UnauthorizedAccessException("Нет доступа"));
            endpoints.MapGet("/log-many", (ILogger<LoggingTests> logger) =>
            {
                // Each event carries its own request's trace id as Expected, so a trace id that
                // leaked from a concurrent request would show up as a mismatch.
                for (var i = 0; i < 20000; i++)
                {
                    logger.LogInformation("Трасса {Expected}", Activity.Current.TraceId.ToHexString());
                }
            });
        }, settings);

    [Fact]
    public async Task Events_in_a_request_carry_its_trace_and_the_span_goes_to_the_tracer_endpoint()
    {
        // An HttpListener on a free port stands in for the tracer endpoint and receives the span
        // as JSON.
        var port = TestService.ClosedPort();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        var console = new StringWriter();
        // Console output is redirected to a writer so that the console sink's text can be
        // searched.
        Console.SetOut(console);
        using var host = await StartService(new() { ["Jaeger:JAEGER_ENDPOINT"] = $"http://127.0.0.1:{port}/" });
        // The wait for the span starts before the request, but it is awaited only after the log
        // checks, with a ten-second limit.
        var received = listener.GetContextAsync();

        await host.GetTestClient().GetAsync("/log");
        host.Services.GetRequiredService<ILogger<LoggingTests>>().LogInformation("Вне запроса");

        var inside = TestService.Captured.Single(e => e.RenderMessage() == "Внутри запроса");
        var outside = TestService.Captured.Single(e => e.RenderMessage() == "Вне запроса");
        var traceId = inside.Property("TraceId");
        Assert.Matches("^[0-9a-f]{32}$", traceId);
        Assert.NotNull(inside.Property("SpanId"));
        // An event logged outside a request has no TraceId property at all, not an empty one.
        Assert.False(outside.Properties.ContainsKey("TraceId"));
        Assert.Contains($"{traceId} INF] Внутри запроса", console.ToString());
        // The expected name is the date followed by the year again. FileShare.ReadWrite lets the
        // file be read while the logger still holds it open.
        var logFile = $"Logs/testhost-{DateTime.Now:yyyyMMdd}{DateTime.Now:yyyy}.txt";
        using (var file = new StreamReader(new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
        {
            Assert.Contains($"{traceId} INF] Внутри запроса", file.ReadToEnd());
        }
        var context = await received.WaitAsync(TimeSpan.FromSeconds(10));
        var span = JObject.Parse(await new StreamReader(context.Request.InputStream).ReadToEndAsync());
        context.Response.Close();
        // The span must carry the same trace id as the events, and its service name is the test
        // assembly's name.
        Assert.Equal(traceId, (string)span["traceId"]);
        Assert.Equal(typeof(LoggingTests).Assembly.GetName().Name, (string)span["serviceName"]);
    }

    [Fact]
    public async Task Concurrent_requests_keep_their_own_trace_ids()
    {
        using var host = await StartService();

        // Four requests run at once on pool threads, so exactly 4 × 20000 = 80000 tagged events
        // must be captured.
        await Task.WhenAll(Enumerable.Range(0, 4).Select(_ => Task.Run(() => host.GetTestClient().GetAsync("/log-many"))));

        var events = TestService.Captured.Where(e => e.Properties.ContainsKey("Expected")).ToList();
        Assert.Equal(80000, events.Count);
        Assert.All(events, e => Assert.Equal(e.Property("Expected"), e.Property("TraceId")));
    }

    [Theory]
    [InlineData(null, null, "dev-system")]
    [InlineData("Business", null, "dev-business")]
    [InlineData("UserActions", "Production", "lkk-useractions")]
    [InlineData("Authentication", "Staging", "test-authentication")]
    public void Elasticsearch_index_follows_journal_and_environment(string journal, string environment, string index)
    {
        // With no JournalType the event falls into the system journal. The cases show that no
        // environment gives the prefix dev, Production gives lkk, Staging gives test, and the
        // journal name is lowercased.
        var properties = journal == null
            ? new List<LogEventProperty>()
            : new List<LogEventProperty> { new("JournalType", new ScalarValue(journal)) };
        var logEvent = new LogEvent(DateTimeOffset.Now, LogEventLevel.Information, null, MessageTemplate.Empty, properties);
        // The environment variable is process-wide, so it is restored in finally even if the
        // assertion fails.
        var previous = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
        Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", environment);
        try
        {
            Assert.Equal(index, SerilogGlobal.GetElasticsearchIndexName(logEvent, DateTimeOffset.UtcNow));
        }
        finally
        {
            Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", previous);
        }
    }

    [Fact]
    public async Task Journal_loggers_tag_events_and_pass_the_BRINOVIO_level_switch()
    {
        using var host = await StartService(new() { ["Serilog:MinimumLevel:Override:BRINOVIO"] = "Warning" });
        var logger = host.Services.GetRequiredService<ILoggerFactory>().CreateLogger("BRINOVIO.Service");

        logger.LogInformation("Отброшено");
        logger.Business().LogInformation("Бизнес");
        logger.Auth(SecurityResult.Denied).Log("Вход");
        logger.Auth().LogSuccessLogin("user");
        logger.UserActions("Открыть").Log("Действие");
        logger.BaseLog(new BrinovioLogParams { JournalType = LogJournalTypeEnum.Administration }).LogInformation("Админ");

        // After the journal loggers have run, the shared switch must be back at the configured
        // Warning, although their Information events got through.
        Assert.Equal(LogEventLevel.Warning, SerilogGlobal.BrinovioMinimumLogLevel.MinimumLevel);
        var events = TestService.Captured.Where(e => e.Property("SourceContext") == "BRINOVIO.Service")
            .Select(e => (e.Level, e.Property("JournalType"), e.Property("SecurityResult"), e.Property("EventOperation")));
        var method = nameof(Journal_loggers_tag_events_and_pass_the_BRINOVIO_level_switch);
        // The plain Information log is missing here because the override dropped it. Auth with
        // Denied logs at Warning, and EventOperation is the calling method's name except for
        // UserActions, which uses the action name given.
        Assert.Equal(new[]
        {
            (LogEventLevel.Information, "Business", "None", method),
            (LogEventLevel.Warning, "Authentication", "Отказ", method),
            (LogEventLevel.Information, "Authentication", "Успех", method),
            (LogEventLevel.Information, "UserActions", "None", "Открыть"),
            (LogEventLevel.Information, "Administration", "None", method),
        }, events);
    }

    [Fact]
    public async Task Overlapping_journal_loggers_restore_the_BRINOVIO_level()
    {
        using var host = await StartService(new() { ["Serilog:MinimumLevel:Override:BRINOVIO"] = "Warning" });
        using var firstInside = new ManualResetEventSlim();
        using var secondInside = new ManualResetEventSlim();
        using var firstDone = new ManualResetEventSlim();
        // Each callback runs inside the wrapper's log call. The first waits up to 500 ms for the
        // second to enter, and the second waits for the first to finish, so the second call starts
        // before the first ends and ends after it.
        var first = new LoggerWrapper(new CallbackLogger(() => { firstInside.Set(); secondInside.Wait(500); }), null);
        var second = new LoggerWrapper(new CallbackLogger(() => { secondInside.Set(); firstDone.Wait(500); }), null);

        var firstTask = Task.Factory.StartNew(() => { first.LogWarning("Первый"); firstDone.Set(); }, TaskCreationOptions.LongRunning);
        // The second task starts only once the first call is inside its log call, which forces the
        // overlap.
        firstInside.Wait();
        await Task.WhenAll(firstTask, Task.Factory.StartNew(() => second.LogWarning("Второй"), TaskCreationOptions.LongRunning));

        Assert.Equal(LogEventLevel.Warning, SerilogGlobal.BrinovioMinimumLogLevel.MinimumLevel);
    }

    /// <summary>
    /// A logger that runs the callback on every Log call, reports every level as enabled, and opens
    /// no scope.
    /// </summary>
    private class CallbackLogger(Action callback) : ILogger
    {
        public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            => callback();
    }

    [Theory]
    [InlineData("/log", "Завершено", "OK; StatusCode: 200")]
    [InlineData("/missing", "Ошибка", "Not Found; StatusCode: 404")]
    [InlineData("/denied", "Отказ", "Нет доступа; StatusCode: 200")]
    public async Task User_actions_are_logged_at_start_and_finish(string path, string result, string description)
    {
        using var host = await StartService();

        await host.GetTestClient().GetAsync(path);

        var actions = TestService.Captured.Where(e => e.Property("JournalType") == "UserActions").ToList();
        // Each request logs exactly one event at its start and one at its finish, even for a 404
        // or a denied request.
        Assert.Equal(2, actions.Count);
        Assert.Equal("Начато", actions[0].Property("SecurityResult"));
        Assert.Equal("Начато выполнение: http://localhost" + path, actions[0].RenderMessage());
        Assert.Equal(result, actions[1].Property("SecurityResult"));
        Assert.Equal("GET:" + path, actions[1].Property("EventOperation"));
        // The finish message holds the result description with the status code, then the elapsed
        // time in milliseconds.
        Assert.Matches($"^Выполнение завершено с результатом: {description} .*; Время выполнения: \\d+ ms; ", actions[1].RenderMessage());
    }
}
