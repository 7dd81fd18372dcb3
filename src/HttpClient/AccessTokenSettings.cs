namespace BRINOVIO.Common.HttpClient
{
    /// <summary>
    /// Параметры клиента для внутреннего сервиса.
    /// </summary>
    public class AccessTokenSettings
    {
        public string Authority { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string Scopes { get; set; }
    }
}
