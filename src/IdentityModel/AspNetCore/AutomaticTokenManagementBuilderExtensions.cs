/*
 * Registers automatic token management on an authentication builder. The overload that takes a
 * delegate first records it for AutomaticTokenManagementOptions, then both overloads end in the
 * same service registrations: a named HTTP client, two transient services, and a singleton that
 * configures cookie authentication options. That singleton is what gives the cookie scheme the
 * token-aware event type when its options are built.
 */
using IdentityModel.AspNetCore;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System;

namespace IdentityModel.AspNetCore
{
    public static class AutomaticTokenManagementBuilderExtensions
    {
        //
        // Summary:
        //     Enables automatic management of access tokens that were requested during sign-in
        //     (using SaveTokens = true).
        //
        // Parameters:
        //   builder:
        //     The builder.
        //
        //   options:
        //     The options.
        //
        // Returns:
        //     The Microsoft.AspNetCore.Authentication.AuthenticationBuilder.
        public static AuthenticationBuilder AddAutomaticTokenManagement(this AuthenticationBuilder builder, Action<AutomaticTokenManagementOptions> options)
        {
            // Adds the delegate to the options pipeline, so the services registered next see these
            // values instead of the property defaults.
            builder.Services.Configure(options);
            return builder.AddAutomaticTokenManagement();
        }
        //
        // Summary:
        //     Enables automatic management of access tokens that were requested during sign-in
        //     (using SaveTokens = true).
        //
        // Parameters:
        //   builder:
        //     The builder.
        //
        // Returns:
        //     The Microsoft.AspNetCore.Authentication.AuthenticationBuilder.
        public static AuthenticationBuilder AddAutomaticTokenManagement(this AuthenticationBuilder builder)
        {
            builder.Services.AddHttpClient("tokenClient");
            builder.Services.AddTransient<TokenEndpointService>();
            builder.Services.AddTransient<AutomaticTokenManagementCookieEvents>();
            // As an IConfigureOptions that also implements the named interface, this runs whenever
            // cookie options are built for a scheme name, which is how the events type is
            // attached.
            builder.Services.AddSingleton<IConfigureOptions<Microsoft.AspNetCore.Authentication.Cookies.CookieAuthenticationOptions>, AutomaticTokenManagementConfigureCookieOptions>();
            return builder;
        }
    }
}
