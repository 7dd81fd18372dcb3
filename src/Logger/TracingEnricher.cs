using OpenTracing.Util;
using Serilog.Core;
using Serilog.Events;

namespace BRINOVIO.Common.Logger
{
    public sealed class TracingEnricher : ILogEventEnricher
    {
        private LogEventProperty _cachedTraceIdProperty;
        private LogEventProperty _cachedSpanIdProperty;

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            var tracer = GlobalTracer.Instance;

            if (tracer?.ActiveSpan == null)
            {
                return;
            }

            AddTraceIdProperty(logEvent, propertyFactory, tracer.ActiveSpan.Context.TraceId);
            AddSpanIdProperty(logEvent, propertyFactory, tracer.ActiveSpan.Context.SpanId);
        }

        void AddTraceIdProperty(
            LogEvent logEvent, 
            ILogEventPropertyFactory propertyFactory, 
            string traceId)
        {
            if (_cachedTraceIdProperty == null || (string)((ScalarValue)_cachedTraceIdProperty.Value).Value != traceId)
            {
                _cachedTraceIdProperty = propertyFactory.CreateProperty("TraceId", traceId);
            }

            logEvent.AddPropertyIfAbsent(_cachedTraceIdProperty);
        }

        void AddSpanIdProperty(
            LogEvent logEvent, 
            ILogEventPropertyFactory propertyFactory, 
            string spanId)
        {
            if (_cachedSpanIdProperty == null || (string)((ScalarValue)_cachedSpanIdProperty.Value).Value != spanId)
            {
                _cachedSpanIdProperty = propertyFactory.CreateProperty("SpanId", spanId);
            }

            logEvent.AddPropertyIfAbsent(_cachedSpanIdProperty);
        }
    }
}
