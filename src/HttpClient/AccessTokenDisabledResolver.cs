using System.Threading.Tasks;

namespace BRINOVIO.Common.HttpClient
{
    /// <summary>
    /// Заглушка для получения токена системы аутентификации внешних сервисов.
    /// </summary>
    public class AccessTokenDisabledResolver : IAccessTokenResolver
    {
        public async Task<string> GetAccessToken()
        {
            return await Task.FromResult<string>(null);
        }
    }
}
