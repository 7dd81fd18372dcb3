/*
 * Builds message queue endpoint names from a message type's full name and joins them to the
 * configured broker URI. In the Development and LocalIS4 environments, the machine's IPv4 address
 * is appended, so each machine gets its own endpoint. The file also holds broker connection
 * settings and a shared ID constant.
 */
using System;
using System.Linq;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace BRINOVIO.Common.Defaults
{
    public static class Defaults
    {
        public static readonly long BrinovioAscId = 509388;
    }

    public class EndpointLocatorMq
    {
        private readonly IConfiguration _configuration;
        private readonly IHostEnvironment _env;

        public EndpointLocatorMq(IConfiguration configuration, IHostEnvironment env)
        {
            _configuration = configuration;
            _env = env;
        }

        public static string GetEndpointName<T>(IHostEnvironment env) 
        {
            if (env.IsDevelopment() || env.IsEnvironment("LocalIS4"))
            {
                // First throws if the host has no IPv4 address. The address is appended with no
                // separator, directly after the type's full name.
                return typeof(T).FullName + System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName()).AddressList.ToList().First(x => x.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            }
            return typeof(T).FullName;
        }

        public Uri GetFullEndpointName<T>()
        {
            var endpoint = GetEndpointName<T>(_env);

            // The base URI is read from the RabbitMq:RabbitMQUri configuration key on every call,
            // and the endpoint name becomes the last path segment.
            return new Uri($"{_configuration["RabbitMq:RabbitMQUri"]}/{endpoint}");
        }
    }

    public class RabbitMQSettings
    {
        public string RabbitHostname { get; set; }
        public string RabbitMQUri { get; set; }
        public bool IsSSL { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CertPath { get; set; }
        public string CertPass { get; set; }
    }
}
