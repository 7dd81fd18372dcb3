/*
 * Cookie events of the default sign-in scheme. When a cookie is validated and its saved tokens
 * expire within RefreshBeforeExpiration, they are refreshed at the identity server and the
 * principal is signed in again with the new tokens, so the renewed cookie holds them. On sign-out
 * the refresh token is revoked, if the options ask for it. A failed call is logged and the cookie
 * is left as it was.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace IdentityModel.AspNetCore
{
    public class AutomaticTokenManagementCookieEvents : CookieAuthenticationEvents
    {
        private readonly TokenEndpointService _service;
        private readonly AutomaticTokenManagementOptions _options;
        private readonly ILogger<AutomaticTokenManagementCookieEvents> _logger;

        public AutomaticTokenManagementCookieEvents(
            TokenEndpointService service,
            IOptions<AutomaticTokenManagementOptions> options,
            ILogger<AutomaticTokenManagementCookieEvents> logger)
        {
            _service = service;
            _options = options.Value;
            _logger = logger;
        }

        public override async Task ValidatePrincipal(CookieValidatePrincipalContext context)
        {
            var refreshToken = context.Properties.GetTokenValue(OidcConstants.TokenTypes.RefreshToken);
            var expiresAt = context.Properties.GetTokenValue("expires_at");
            if (refreshToken == null || expiresAt == null)
            {
                return;
            }

            var expires = DateTimeOffset.Parse(expiresAt, CultureInfo.InvariantCulture);
            if (expires - DateTimeOffset.UtcNow > _options.RefreshBeforeExpiration)
            {
                return;
            }

            var response = await _service.RefreshTokenAsync(refreshToken);
            if (response.IsError)
            {
                _logger.LogWarning("Error refreshing token: {error}", response.Error);
                return;
            }

            context.Properties.UpdateTokenValue(OidcConstants.TokenTypes.AccessToken, response.AccessToken);
            context.Properties.UpdateTokenValue(OidcConstants.TokenTypes.RefreshToken, response.RefreshToken ?? refreshToken);
            context.Properties.UpdateTokenValue("expires_at",
                DateTimeOffset.UtcNow.AddSeconds(response.ExpiresIn).ToString("o", CultureInfo.InvariantCulture));

            await context.HttpContext.SignInAsync(_options.Scheme, context.Principal, context.Properties);
        }

        public override async Task SigningOut(CookieSigningOutContext context)
        {
            if (!_options.RevokeRefreshTokenOnSignout)
            {
                return;
            }

            var result = await context.HttpContext.AuthenticateAsync(context.Scheme.Name);
            var refreshToken = result.Properties?.GetTokenValue(OidcConstants.TokenTypes.RefreshToken);
            if (refreshToken == null)
            {
                return;
            }

            var response = await _service.RevokeTokenAsync(refreshToken);
            if (response.IsError)
            {
                _logger.LogWarning("Error revoking refresh token: {error}", response.Error);
            }
        }
    }
}
