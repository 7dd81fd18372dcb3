/*
 * Holds the settings that AddAutomaticTokenManagement passes to Services.Configure: how far ahead
 * of expiry to renew, an optional sign-in scheme name, and whether to revoke the refresh token on
 * sign-out. Each property starts at its default, so any value the configuration delegate leaves
 * unset keeps that default.
 */
using IdentityModel.AspNetCore;
using System;

namespace IdentityModel.AspNetCore
{
    public class AutomaticTokenManagementOptions
    {
        //
        // Summary:
        //     Defines when access tokens (and therefore the cookie lifetime) are renewed automatically
        //     (defaults to 1 minute).
        public TimeSpan RefreshBeforeExpiration { get; set; } = TimeSpan.FromMinutes(1.0);

        //
        // Summary:
        //     Name of the sign-in scheme (e.g. cookie). If not set, will be determined dynamically
        //     at runtime using the default sign-in scheme (e.g. based on ClaimsPrincipal).
        public string Scheme { get; set; }

        //
        // Summary:
        //     Indicates whether the refresh token is revoked at the IdentityServer revocation
        //     endpoint if the user signs out (defaults to true).
        public bool RevokeRefreshTokenOnSignout { get; set; } = true;

    }
}
