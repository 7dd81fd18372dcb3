/*
 * Stand-in for the package Jaeger: a tracer whose spans are System.Diagnostics.Activity instances
 * of its own ActivitySource, a constant sampler, and reporters that drop finished spans or send
 * them as JSON over HTTP.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Jaeger.Reporters;
using Jaeger.Samplers;
using Microsoft.Extensions.Logging;
using OpenTracing;

namespace Jaeger
{
    public class Tracer : ITracer
    {
        private readonly ActivitySource _source = new ActivitySource("Jaeger");
        private readonly string _serviceName;

        private Tracer(string serviceName, ISampler sampler, IReporter reporter)
        {
            _serviceName = serviceName;
            ActivitySource.AddActivityListener(new ActivityListener
            {
                ShouldListenTo = source => source == _source,
                Sample = (ref ActivityCreationOptions<ActivityContext> _) =>
                    sampler.IsSampled ? ActivitySamplingResult.AllDataAndRecorded : ActivitySamplingResult.None,
                ActivityStopped = activity => reporter.Report(new Span(activity, _serviceName))
            });
        }

        /// <summary>
        /// The innermost span of this tracer around the current code, or null outside its spans.
        /// </summary>
        public ISpan ActiveSpan
        {
            get
            {
                for (var activity = Activity.Current; activity != null; activity = activity.Parent)
                {
                    if (activity.Source == _source)
                    {
                        return new Span(activity, _serviceName);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Starts a span that is active until it is disposed; null when the sampler drops it.
        /// </summary>
        internal Activity StartActive(string operationName) => _source.StartActivity(operationName, ActivityKind.Server);

        public class Builder
        {
            private readonly string _serviceName;
            private ISampler _sampler = new ConstSampler(true);
            private IReporter _reporter = new NoopReporter();

            public Builder(string serviceName)
            {
                _serviceName = serviceName;
            }

            public Builder WithSampler(ISampler sampler)
            {
                _sampler = sampler;
                return this;
            }

            public Builder WithReporter(IReporter reporter)
            {
                _reporter = reporter;
                return this;
            }

            public Tracer Build() => new Tracer(_serviceName, _sampler, _reporter);
        }
    }

    public class Span : ISpan, ISpanContext
    {
        public Span(Activity activity, string serviceName)
        {
            TraceId = activity.TraceId.ToHexString();
            SpanId = activity.SpanId.ToHexString();
            OperationName = activity.OperationName;
            ServiceName = serviceName;
            Start = activity.StartTimeUtc;
            Duration = activity.Duration;
        }

        public ISpanContext Context => this;
        public string TraceId { get; }
        public string SpanId { get; }
        public string OperationName { get; }
        public string ServiceName { get; }
        public DateTime Start { get; }
        public TimeSpan Duration { get; }
    }

    public class Configuration
    {
        public class SenderConfiguration
        {
            private readonly ILoggerFactory _loggerFactory;
            private string _endpoint;

            public SenderConfiguration(ILoggerFactory loggerFactory)
            {
                _loggerFactory = loggerFactory;
            }

            public SenderConfiguration WithEndpoint(string endpoint)
            {
                _endpoint = endpoint;
                return this;
            }

            public ISender GetSender() => new HttpSender(new Uri(_endpoint), _loggerFactory.CreateLogger<HttpSender>());
        }
    }

    public interface ISender
    {
        Task SendAsync(Span span);
    }

    /// <summary>
    /// Posts each span as JSON to the endpoint; a failed post is logged and the span dropped.
    /// </summary>
    public class HttpSender : ISender
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly Uri _endpoint;
        private readonly ILogger _logger;

        public HttpSender(Uri endpoint, ILogger logger)
        {
            _endpoint = endpoint;
            _logger = logger;
        }

        /// <summary>
        /// This stub posts each span alone as JSON, unlike Jaeger's HttpSender, which sends spans
        /// in batches in Thrift encoding.
        /// </summary>
        public async Task SendAsync(Span span)
        {
            try
            {
                (await Client.PostAsJsonAsync(_endpoint, span)).EnsureSuccessStatusCode();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Span {SpanId} not sent to {Endpoint}", span.SpanId, _endpoint);
            }
        }
    }
}

namespace Jaeger.Samplers
{
    public interface ISampler
    {
        bool IsSampled { get; }
    }

    public class ConstSampler : ISampler
    {
        public ConstSampler(bool sample)
        {
            IsSampled = sample;
        }

        public bool IsSampled { get; }
    }
}

namespace Jaeger.Reporters
{
    public interface IReporter
    {
        void Report(Span span);
    }

    public class NoopReporter : IReporter
    {
        public void Report(Span span)
        {
        }
    }

    /// <summary>
    /// Hands each finished span to the sender in the background, so a request never waits on it.
    /// </summary>
    public class RemoteReporter : IReporter
    {
        private readonly ISender _sender;

        private RemoteReporter(ISender sender)
        {
            _sender = sender;
        }

        /// <summary>
        /// Unlike Jaeger's RemoteReporter, which queues spans and flushes them in batches on an
        /// interval, this stub starts one task per span, with no queue limit and no flush.
        /// </summary>
        public void Report(Span span) => _ = Task.Run(() => _sender.SendAsync(span));

        public class Builder
        {
            private ISender _sender;

            public Builder WithSender(ISender sender)
            {
                _sender = sender;
                return this;
            }

            public RemoteReporter Build() => new RemoteReporter(_sender);
        }
    }
}
