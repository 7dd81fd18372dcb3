/*
 * Gets a client-credentials access token from the configured authority and keeps it in the memory
 * cache until shortly before it expires. GetAccessToken reads the current settings on every call,
 * builds a cache key from the client id and scopes, and calls the token endpoint through the
 * "token_client" HTTP client only when no unexpired token is cached. A failed token response ends
 * in an exception, not in a null token.
 */
using IdentityModel.Client;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Options;
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace BRINOVIO.Common.HttpClient
{
    /// <summary>
    /// Обобщает получение токена системы для внешних сервисов.
    /// </summary>
    public class AccessTokenResolver : IAccessTokenResolver
    {
        private IHttpClientFactory _factory;
        private IOptionsMonitor<AccessTokenSettings> _settings;
        private ISystemClock _clock;
        private IMemoryCache _cache;

        public AccessTokenResolver(
            IHttpClientFactory factory,
            IOptionsMonitor<AccessTokenSettings> settings,
            ISystemClock clock,
            IMemoryCache cache
            )
        {
            _factory = factory ?? throw new ArgumentNullException(nameof(factory));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _clock = clock ?? throw new ArgumentNullException(nameof(clock));
            _cache = cache ?? throw new ArgumentNullException(nameof(cache));
        }

        public async Task<string> GetAccessToken()
        {
            AccessTokenSettings settings = _settings.CurrentValue;
            // Authority, ClientId and ClientSecret must be non-null. Scopes may be null or empty,
            // and then the request carries no scope.
            if (settings.Authority == null || settings.ClientId == null || settings.ClientSecret == null)
            {
                throw new ArgumentNullException(nameof(AccessTokenSettings), "Параметры для Internal Service не указаны.");
            }

            // The key is "ClientId:Scopes" hashed with SHA-256, with the 32 bytes written as
            // hyphen-separated hex. Each client and scope pair gets its own cache entry.
            string tokenCacheId = settings.ClientId + ":" + settings.Scopes;
            using (SHA256 sha256 = SHA256.Create())
            {
                tokenCacheId = BitConverter.ToString(sha256.ComputeHash(new UTF8Encoding().GetBytes(tokenCacheId)));
            }

            TokenDto token;
            // A cached token is reused only while its stored expiry is not earlier than the
            // current UTC time.
            if (!(_cache.TryGetValue(tokenCacheId, out token) && token.ExpireTime.CompareTo(DateTime.UtcNow) >= 0))
            {
                var tokenRequest = new ClientCredentialsTokenRequest
                {
                    Address = settings.Authority + "/connect/token",
                    ClientId = settings.ClientId,
                    ClientSecret = settings.ClientSecret
                };

                if (!string.IsNullOrEmpty(settings.Scopes))
                {
                    tokenRequest.Scope = settings.Scopes;
                }

                var response = await _factory.CreateClient("token_client").RequestClientCredentialsTokenAsync(tokenRequest);

                // If the response carries a transport exception, that exception is thrown.
                // Otherwise a general exception is thrown with the server's error description, or
                // its error code when there is no description.
                if (response.IsError)
                {
                    EnsureAndThrowIfException(response.Exception);
                    throw new Exception(response.ErrorDescription ?? response.Error);
                }

                // The expiry is set five minutes before the lifetime the server gives. For
                // example, ExpiresIn 3600 gives now plus 55 minutes, so a reused token does not
                // lapse in the middle of a request.
                token = new TokenDto
                {
                    AccessToken = response.AccessToken,
                    ExpireTime = _clock.UtcNow.AddSeconds(response.ExpiresIn).AddMinutes(-5)
                };

                _cache.Set(tokenCacheId, token, token.ExpireTime);
            }

            return token.AccessToken;
        }

        private class TokenDto
        {
            public string AccessToken { get; set; }

            public DateTimeOffset ExpireTime { get; set; }
        }

        private void EnsureAndThrowIfException(Exception ex)
        {
            if (ex != null)
            {
                throw ex;
            }
        }
    }
}
