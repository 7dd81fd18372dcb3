/*
 * Registers typed Refit HTTP clients whose requests pass through an access-token handler and then
 * an error handler, and sets up the middleware the services share. AddBrinovioRefitDependencies
 * must run before any client is used, since it registers both handlers that AddBrinovioRefit
 * attaches. With internal tokens off, an AccessTokenDisabledResolver is registered instead of the
 * real resolver. The pipeline extension installs exception handling, one Russian culture,
 * authentication and Serilog property push, in that order.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Refit;
using BRINOVIO.Common.ErrorsHandler;
using BRINOVIO.Common.HttpClient;
using BRINOVIO.Common.Logger;

namespace BRINOVIO.Common.Configuration
{
    public static class ConfigureRefit
    {
        public static IServiceCollection AddBrinovioRefitDependencies(this IServiceCollection services, IConfiguration configuration, bool internalServiceToken)
        {
            services.AddTransient<ErrorsMessageHandler>();
            services.AddTransient<AccessTokenMessageHandler>();

            if (internalServiceToken)
            {
				services.AddOptions();
				services.AddHttpClient();
				services.AddMemoryCache();
				services.AddTransient<IAccessTokenResolver, AccessTokenResolver>();
				services.Configure<AccessTokenSettings>((settings) =>
				{
					configuration.GetSection("ClientForIS4").Bind(settings);
					// Both sections bind onto the same settings object, so keys in
					// Services:IdentityServer override matching keys from ClientForIS4. The
					// SecondNginx key is used only when neither section supplied an Authority.
					configuration.GetSection("Services:IdentityServer").Bind(settings);
					if (string.IsNullOrWhiteSpace(settings.Authority))
					{
						settings.Authority = configuration["Services:IdentityServer:SecondNginx"];
					}
				});
			}
			else
			{
                services.AddTransient<IAccessTokenResolver, AccessTokenDisabledResolver>();
			}

			return services;
        }
        
        public static IHttpClientBuilder AddBrinovioRefit<T>(
            this IServiceCollection services, System.Uri baseAddress) where T : class 
        {
            // Handlers added first sit outermost, so the token handler sees each request before
            // the error handler and sees each response after it.
            return 
                services
                .AddRefitClient<T>()
                .ConfigureHttpClient(c => { c.BaseAddress = baseAddress; })
                .AddHttpMessageHandler<AccessTokenMessageHandler>()
                .AddHttpMessageHandler<ErrorsMessageHandler>()
                ;
        }
    }


    public static class CultureConfiguration
    {
        public static IApplicationBuilder UseRussianCulture(this IApplicationBuilder app)
        {
            const string ruRu = "ru-RU";

            var culture = new System.Globalization.CultureInfo(ruRu);
            var cultures = new List<System.Globalization.CultureInfo> { culture };

            // Only ru-RU is supported, so every request gets that culture for formatting and UI
            // text, whatever the client asks for.
            return app.UseRequestLocalization(new RequestLocalizationOptions()
            {
                DefaultRequestCulture = new Microsoft.AspNetCore.Localization.RequestCulture(culture),
                SupportedCultures = cultures,
                SupportedUICultures = cultures
            });

        }
    }

    public static class BrinovioHttpHandlers
    {
        public static IApplicationBuilder UseBrinovioHttpHandlers(this IApplicationBuilder app)
        {
            // The exception middleware comes first, so exceptions thrown in any later stage,
            // including culture and authentication, reach it.
            return app.UseMiddleware<ExceptionMiddleware>()
                .UseRussianCulture()
                .UseAuthentication()
                .UseMiddleware<PushPropertiesToSerilogMiddleware>();
        }
    }
}
