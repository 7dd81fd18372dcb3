/*
 * An ILogger decorator that adds SecurityResult, EventOperation and JournalType to every event it
 * writes. It does this by pushing them onto Serilog's LogContext around the inner call.
 * BrinovioLogger's wrappers route all of their writes through this class.
 */
namespace BRINOVIO.Common.Logger
{
    using Microsoft.Extensions.Logging;
    using Serilog.Context;
    using Serilog.Events;
    using System;

    /// <summary>
    /// Обертка над <see cref="ILogger"/>, добавляющая в контекст лога параметры <see cref="BrinovioLogParams"/>.
    /// </summary>
    public class LoggerWrapper : ILogger
    {
        private readonly ILogger _logger;

        private readonly BrinovioLogParams _brinovioLogParams;

        /// <summary>
        /// Static, so one lock orders the level change and restore across every LoggerWrapper
        /// instance.
        /// </summary>
        private static readonly object _minimumLevelLock = new object();

        public LoggerWrapper(ILogger logger, BrinovioLogParams brinovioLogParams)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _brinovioLogParams = brinovioLogParams ?? new BrinovioLogParams();
        }

        public IDisposable BeginScope<TState>(TState state)
        {
            return _logger.BeginScope(state);
        }

        public bool IsEnabled(LogLevel logLevel)
        {
            return _logger.IsEnabled(logLevel);
        }

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
        {
            lock (_minimumLevelLock)
            {
                // Needs SerilogGlobal.BrinovioMinimumLogLevel, which UseBrinovioSerilog sets when
                // it configures the logger. The level is lowered to Debug only while this event is
                // written, so events below the configured "BRINOVIO" override still get through.
                // Afterwards the earlier level is put back.
                var previousLevel = SerilogGlobal.BrinovioMinimumLogLevel.MinimumLevel;
                SerilogGlobal.BrinovioMinimumLogLevel.MinimumLevel = LogEventLevel.Debug;

                // Enrich.FromLogContext copies these pushed values onto the event. Disposing them
                // in reverse order removes them again.
                using (LogContext.PushProperty(LogConstants.SECURITY_RESULT, _brinovioLogParams.SecurityResult.LogTitle))
                using (LogContext.PushProperty(LogConstants.EVENT_OPERATION, _brinovioLogParams.EventOperation))
                using (LogContext.PushProperty(LogConstants.JOURNAL_TYPE, _brinovioLogParams.JournalType.ToString()))
                {
                    _logger.Log(logLevel, eventId, state, exception, formatter);
                }

                SerilogGlobal.BrinovioMinimumLogLevel.MinimumLevel = previousLevel;
            }
        }
    }
}
