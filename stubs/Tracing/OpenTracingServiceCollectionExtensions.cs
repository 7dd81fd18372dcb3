/*
 * Stand-in for the package OpenTracing.Contrib.NetCore: AddOpenTracing has the host create the
 * registered ITracer when it starts and run every request inside an active span of that tracer.
 */
using Jaeger;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using OpenTracing;
using System;

namespace Microsoft.Extensions.DependencyInjection
{
    public static class OpenTracingServiceCollectionExtensions
    {
        public static IServiceCollection AddOpenTracing(this IServiceCollection services)
        {
            return services.AddTransient<IStartupFilter, OpenTracingStartupFilter>();
        }

        private class OpenTracingStartupFilter : IStartupFilter
        {
            public Action<IApplicationBuilder> Configure(Action<IApplicationBuilder> next) => app =>
            {
                var tracer = app.ApplicationServices.GetRequiredService<ITracer>() as Tracer;
                app.Use(async (HttpContext context, RequestDelegate nextStage) =>
                {
                    using (tracer?.StartActive($"HTTP {context.Request.Method} {context.Request.Path}"))
                    {
                        await nextStage(context);
                    }
                });
                next(app);
            };
        }
    }
}
