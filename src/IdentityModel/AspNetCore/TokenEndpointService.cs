/*
 * Talks to the identity server for the cookie token management: the refresh_token grant and the
 * revocation of a refresh token, through the "tokenClient" HTTP client. Endpoints, client id and
 * secret come from the OpenID Connect options of the default challenge scheme.
 */
using System.Threading.Tasks;
using IdentityModel.Client;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.Extensions.Options;
using System.Net.Http;

namespace IdentityModel.AspNetCore
{
    public class TokenEndpointService
    {
        /// <summary>
        /// Named options: GetOidcOptionsAsync reads the instance registered under the default
        /// challenge scheme's name, so both calls use that scheme's client id, secret and metadata.
        /// </summary>
        private readonly IOptionsMonitor<OpenIdConnectOptions> _oidcOptions;
        private readonly IAuthenticationSchemeProvider _schemeProvider;
        private readonly IHttpClientFactory _httpClientFactory;

        public TokenEndpointService(
            IOptionsMonitor<OpenIdConnectOptions> oidcOptions,
            IAuthenticationSchemeProvider schemeProvider,
            IHttpClientFactory httpClientFactory)
        {
            _oidcOptions = oidcOptions;
            _schemeProvider = schemeProvider;
            _httpClientFactory = httpClientFactory;
        }

        /// <summary>
        /// The cookie events call this when the saved tokens are near expiry. Protocol and
        /// transport errors come back in the TokenResponse with IsError set, not as exceptions, so
        /// the caller checks IsError.
        /// </summary>
        public async Task<TokenResponse> RefreshTokenAsync(string refreshToken)
        {
            var options = await GetOidcOptionsAsync();
            // The discovery document supplies the token endpoint. The configuration manager caches
            // it, and default passes no cancellation token.
            var configuration = await options.ConfigurationManager.GetConfigurationAsync(default);

            // A new refresh token in the response must replace the old one. The cookie events keep
            // the old one only when none is returned.
            return await _httpClientFactory.CreateClient("tokenClient").RequestRefreshTokenAsync(new RefreshTokenRequest
            {
                Address = configuration.TokenEndpoint,
                ClientId = options.ClientId,
                ClientSecret = options.ClientSecret,
                RefreshToken = refreshToken
            });
        }

        public async Task<TokenRevocationResponse> RevokeTokenAsync(string refreshToken)
        {
            var options = await GetOidcOptionsAsync();
            var configuration = await options.ConfigurationManager.GetConfigurationAsync(default);

            // The hint names the token kind the server should look up. The caller only logs an
            // error response.
            return await _httpClientFactory.CreateClient("tokenClient").RevokeTokenAsync(new TokenRevocationRequest
            {
                Address = configuration.RevocationEndpoint,
                ClientId = options.ClientId,
                ClientSecret = options.ClientSecret,
                Token = refreshToken,
                TokenTypeHint = OidcConstants.TokenTypes.RefreshToken
            });
        }

        private async Task<OpenIdConnectOptions> GetOidcOptionsAsync()
        {
            // GetDefaultChallengeSchemeAsync falls back to the default scheme and gives null when
            // neither is set. The scheme found must be the OpenID Connect one, or its options are
            // not filled.
            var scheme = await _schemeProvider.GetDefaultChallengeSchemeAsync();
            return _oidcOptions.Get(scheme.Name);
        }
    }
}
