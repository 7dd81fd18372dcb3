/*
 * Sets up Serilog and Jaeger tracing for a web host. It registers a tracer, builds a logger with
 * fixed default properties, and sends events to the console, to a file and to Elasticsearch.
 * GetElasticsearchIndexName routes each Elasticsearch event to an index named after environment
 * and journal. The level switch created during configuration is kept in BrinovioMinimumLogLevel,
 * and LoggerWrapper changes it at run time.
 */
namespace BRINOVIO.Common.Logger
{
    using Jaeger;
    using Jaeger.Reporters;
    using Jaeger.Samplers;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using OpenTracing;
    using OpenTracing.Util;
    using Serilog;
    using Serilog.Core;
    using Serilog.Debugging;
    using Serilog.Events;
    using Serilog.Sinks.Elasticsearch;
    using System;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Расширения на Serilog.
    /// </summary>
    public static class SerilogGlobal
    {
        /// <summary>
        /// Генерит имя таблицы для логов в Эластике основываясь на свойстве JournalType.
        /// </summary>
        /// <param name="e">Лог.</param>
        /// <param name="utcTime">Таймстемп.</param>
        /// <returns></returns>
        public static string GetElasticsearchIndexName(LogEvent e, DateTimeOffset utcTime)
        {
            #region Наименование журнала (раздел)

            // Events that are null or have no JournalType go to the "System" journal.
            var journalName = "System";

            if (e != null)
            {
                var property = e.Properties.FirstOrDefault(x => x.Key == LogConstants.JOURNAL_TYPE);

                if (property.Key != null && property.Value != null)
                {
                    // A string property renders with quotes, so they are removed. For example,
                    // "UserActions" becomes UserActions.
                    journalName = property.Value.ToString().Replace("\"", "");
                }
            }
            #endregion

            #region Окружение

            var buildEnvName = "Dev";

            var environmentVariable = System.Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT") ?? "";

            // Production maps to "Lkk", Staging to "Test", and anything else, including an unset
            // variable, to "Dev".
            switch (environmentVariable.ToLower())
            {
                case "production":
                    buildEnvName = "Lkk";
                    break;
                case "staging":
                    buildEnvName = "Test";
                    break;
                default:
                    buildEnvName = "Dev";
                    break;
            }

            #endregion

            // For example, Production with the UserActions journal gives "lkk-useractions". The
            // timestamp is not part of the name, so each environment and journal pair uses a
            // single index.
            var indexName = $"{buildEnvName}-{journalName}".ToLowerInvariant();

            return indexName;
        }

        /// <summary>
        /// Динамическая настройка минимального уровня логирования для пространства имен "BRINOVIO".
        /// </summary>
        public static LoggingLevelSwitch BrinovioMinimumLogLevel { get; set; }


        public static IWebHostBuilder UseBrinovioSerilog(this IWebHostBuilder hostBuilder)
        {
            var elasticsearchUriKey = "Services:Elasticsearch:BaseUri";

            // The application name is the second dot-separated part of the entry assembly name.
            // "A.Portal.Api" gives "Portal", and a single-part name is used as it is.
            var assemblyNameParts = Assembly.GetEntryAssembly().GetName().Name.Split('.');
            string appName = assemblyNameParts.Length > 1 ? assemblyNameParts[1] : assemblyNameParts[0];
            hostBuilder.UseBrinovioSerilog(elasticsearchUriKey, appName);
            return hostBuilder;
        }

        /// <summary>
        /// The url argument is a configuration key. Its value is read as the Elasticsearch URI, so
        /// the key must exist, or building the Uri fails.
        /// </summary>
        public static IWebHostBuilder UseBrinovioSerilog(this IWebHostBuilder hostBuilder, string url, string applicationName)
        {
            var uriPath = url;
            // The date is taken once, in local time, when the host is configured, so the log file
            // name keeps it for the life of the process.
            var date = DateTime.Now.ToString("yyyyMMdd");

            // Sends Serilog's own internal errors, such as sink failures, to standard error.
            SelfLog.Enable(Console.Error);

            hostBuilder.ConfigureServices(services =>
            {
                services.AddSingleton<ITracer>(serviceProvider =>
                {
                    var loggerFactory = serviceProvider.GetRequiredService<Microsoft.Extensions.Logging.ILoggerFactory>();
                    var jaegerConfig = serviceProvider.GetRequiredService<IConfiguration>().GetSection("Jaeger");
                    var serviceName = serviceProvider.GetRequiredService<IWebHostEnvironment>().ApplicationName;

                    // A Jaeger:JAEGER_ENDPOINT setting sends spans to that endpoint. Without it,
                    // spans are dropped by a no-op reporter.
                    IReporter reporter = jaegerConfig?.GetValue<string>("JAEGER_ENDPOINT") is var endpoint && endpoint != null
                        ? new RemoteReporter.Builder()
                            .WithSender(new Jaeger.Configuration.SenderConfiguration(loggerFactory)
                                .WithEndpoint(endpoint)
                                .GetSender())
                            .Build()
                        : new NoopReporter();

                    // Every trace is sampled.
                    var sampler = new ConstSampler(sample: true);

                    ITracer tracer = new Tracer.Builder(serviceName)
                        .WithSampler(sampler)
                        .WithReporter(reporter)
                        .Build();

                    // The global registration is what TracingEnricher reads to find the active
                    // span.
                    GlobalTracer.Register(tracer);
       
                    return tracer;
                });
                services.AddOpenTracing();
            });

            hostBuilder.UseSerilog((hostingContext, loggerConfiguration) =>
            {
                // For example, "Warning" sets the switch to Warning, and an empty value gives
                // Information. Text that is not a LogEventLevel name makes Enum.Parse throw.
                var level = hostingContext.Configuration["Serilog:MinimumLevel:Override:BRINOVIO"];
                var loggingLevelSwitch = new LoggingLevelSwitch(
                    string.IsNullOrWhiteSpace(level)
                    ? LogEventLevel.Information
                    : Enum.Parse<LogEventLevel>(level)
                    );

                // FromLogContext is added before the fixed WithProperty enrichers. Values pushed
                // by LoggerWrapper are therefore attached first, and the defaults only fill
                // properties that are still missing. The file sink caps each file at 1 GiB (2^30
                // bytes) and keeps at most 31 files.
                loggerConfiguration
                    .ReadFrom.Configuration(hostingContext.Configuration)
                    .MinimumLevel.Override("BRINOVIO", loggingLevelSwitch) // Динамическая настройка минимального уровня логирования для пространства имен "BRINOVIO".
                    .Enrich.FromLogContext()
                    .Enrich.WithMachineName()
                    .Enrich.WithProperty(LogConstants.SERVICE_NAME, applicationName)
                    .Enrich.WithProperty(LogConstants.USER_NAME, "Anonymous")
                    .Enrich.WithProperty(LogConstants.JOURNAL_TYPE, LogJournalTypeEnum.Application.ToString())
                    .Enrich.WithProperty(LogConstants.SECURITY_RESULT, SecurityResult.None.LogTitle)
                    .Enrich.WithProperty(LogConstants.EVENT_OPERATION, "None")
                    .Enrich.With<TracingEnricher>()
                    .WriteTo.Console(outputTemplate: "[{Timestamp:HH:mm:ss} {TraceId} {Level:u3}] {Message:lj} [op: {EventOperation}] {NewLine} {Exception}")
                    .WriteTo.File($"Logs/{applicationName}-{date}.txt",
                        outputTemplate: "[{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} {TraceId} {Level:u3}] {Message:lj} [op: {EventOperation}] {NewLine} {Exception}",
                        fileSizeLimitBytes: 1_073_741_824,
                        rollingInterval: RollingInterval.Year,
                        retainedFileCountLimit: 31)
                    .WriteTo.Elasticsearch(
                            new ElasticsearchSinkOptions(new Uri(hostingContext.Configuration[uriPath]))
                            {
                                AutoRegisterTemplate = true,
                                AutoRegisterTemplateVersion = AutoRegisterTemplateVersion.ESv6,
                                IndexDecider = GetElasticsearchIndexName
                            }
                    );

                // The switch is published only after the configuration callback runs.
                // LoggerWrapper depends on this value being set.
                BrinovioMinimumLogLevel = loggingLevelSwitch;
            }, false);

            return hostBuilder;
        }
    }
}
