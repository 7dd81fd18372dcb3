namespace BRINOVIO.Common.HttpClient
{
    using IdentityModel.Client;
    using Microsoft.AspNetCore.Authentication;
    using Microsoft.AspNetCore.Http;
    using System;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// Handler из BFF-слоя для CustomHttpClient. Установка заголовка Bearer Authorization.
    /// Логика:
    ///     - Если есть HttpContext, берется токен "access_token" текущего запроса с учетом политики Items["AuthPolicy"]:
    ///         - "AllowInternalService": если токен не найден, запрашивается токен системы.
    ///         - "OnlyInternalService": всегда запрашивается токен системы.
    ///         - "Anonymous": токен не устанавливается.
    ///     - Если HttpContext нет и заголовок Authorization не задан,
    ///       запрашивается токен системы через <see cref="IAccessTokenResolver"/>.
    /// </summary>
    public class AccessTokenMessageHandler : DelegatingHandler
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private IAccessTokenResolver _tokenResolver;

        public AccessTokenMessageHandler(IHttpContextAccessor httpContextAccessor, IAccessTokenResolver resolver)
        {
            _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
            _tokenResolver = resolver ?? throw new ArgumentNullException(nameof(resolver));
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            await SetAccessToken(request);
            return await base.SendAsync(request, cancellationToken);
        }

        private async Task SetAccessToken(HttpRequestMessage request)
        {
            string accessToken;
            if (_httpContextAccessor?.HttpContext != null)
            {
                string policy = null;
                if (_httpContextAccessor.HttpContext.Items.TryGetValue("AuthPolicy", out object val))
                {
                    policy = val?.ToString() ?? "";
                }
                accessToken = await _httpContextAccessor.HttpContext.GetTokenAsync("access_token");

                switch (policy)
                {
                    // Только внутренние запросы.
                    case "AllowInternalService":
                        // Если токен текущего запроса не найден, запрашиваем токен системы.
                        if (string.IsNullOrWhiteSpace(accessToken))
                        {
                            accessToken = await _tokenResolver.GetAccessToken();
                        }
                        break;

                    // Запрещены внешние запросы (с Bearer)
                    case "OnlyInternalService":
                        accessToken = await _tokenResolver.GetAccessToken();
                        break;

                    // Удаляем токен для запросов без аутентификации.
                    case "Anonymous":
                        accessToken = null;
                        break;
                }
            }
            else if (request.Headers.Authorization == null)
            {
                // Запросы от Host(нет isHttpContextExists)
                accessToken = await _tokenResolver.GetAccessToken();
            }
            else
            {
                accessToken = null;
            }

            if (!string.IsNullOrWhiteSpace(accessToken))
            {
                request.SetBearerToken(accessToken);
            }
        }
    }
}
