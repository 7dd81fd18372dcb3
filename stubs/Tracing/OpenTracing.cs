/*
 * Stand-in for the package OpenTracing: the tracer, span and span context interfaces and the global
 * tracer, as far as the library calls them.
 */
namespace OpenTracing
{
    public interface ITracer
    {
        ISpan ActiveSpan { get; }
    }

    public interface ISpan
    {
        ISpanContext Context { get; }
    }

    public interface ISpanContext
    {
        string TraceId { get; }
        string SpanId { get; }
    }
}

namespace OpenTracing.Util
{
    /// <summary>
    /// The tracer that code without dependency injection reaches; until one is registered, a tracer
    /// that never has an active span.
    /// </summary>
    public static class GlobalTracer
    {
        private static ITracer _tracer = new NoopTracer();

        public static ITracer Instance => _tracer;

        public static void Register(ITracer tracer)
        {
            _tracer = tracer;
        }

        private class NoopTracer : ITracer
        {
            public ISpan ActiveSpan => null;
        }
    }
}
