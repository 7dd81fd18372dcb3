/*
 * Adds the active OpenTracing span's TraceId and SpanId to each Serilog event, which the console
 * and file templates print. It reuses the last LogEventProperty built while the id stays the same.
 * An event with no active span is left unchanged, and ids that an event already has are not
 * overwritten.
 */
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
            var property = _cachedTraceIdProperty;
            // The cast holds because CreateProperty on a plain string gives a scalar value. A new
            // property is built only when the trace id changes.
            if (property == null || (string)((ScalarValue)property.Value).Value != traceId)
            {
                _cachedTraceIdProperty = property = propertyFactory.CreateProperty("TraceId", traceId);
            }

            logEvent.AddPropertyIfAbsent(property);
        }

        void AddSpanIdProperty(
            LogEvent logEvent, 
            ILogEventPropertyFactory propertyFactory, 
            string spanId)
        {
            var property = _cachedSpanIdProperty;
            if (property == null || (string)((ScalarValue)property.Value).Value != spanId)
            {
                _cachedSpanIdProperty = property = propertyFactory.CreateProperty("SpanId", spanId);
            }

            logEvent.AddPropertyIfAbsent(property);
        }
    }
}
