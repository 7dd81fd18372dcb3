/*
 * Tests how the Refit typed client chooses the Authorization header it sends. The downstream
 * service is replaced by an echo handler that returns the header it received. Outside a request,
 * the client gets a service token from a test identity server using the configured client id and
 * secret. Inside a request, the AuthPolicy item in HttpContext.Items and whether the caller is
 * signed in decide between the user's token, a service token and no header. A last test checks
 * which configuration key supplies the authority.
 */
using BRINOVIO.Common.Configuration;
using BRINOVIO.Common.HttpClient;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Refit;
using System.Security.Claims;

namespace BRINOVIO.Common.Tests;

public class HttpClientTests
{
    public interface IEcho
    {
        [Get("/echo")]
        Task<string> Authorization();
    }

    private static IServiceCollection AddClient(IServiceCollection services, string authority, string secret, bool internalServiceToken)
    {
        // Each call builds its own configuration, so clients with different secrets or token flags
        // can run side by side against one identity server.
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["ClientForIS4:Authority"] = authority,
            ["ClientForIS4:ClientId"] = "test",
            ["ClientForIS4:ClientSecret"] = secret
        }).Build();
        services.AddAuthentication();
        services.AddHttpContextAccessor();
        services.AddBrinovioRefitDependencies(configuration, internalServiceToken);
        // The echo handler takes the place of the network, so each call returns the Authorization
        // header that was sent.
        services.AddBrinovioRefit<IEcho>(new Uri("http://downstream"))
            .ConfigurePrimaryHttpMessageHandler(() => new TestService.EchoAuthorizationHandler());
        return services;
    }

    [Fact]
    public async Task Client_outside_a_request_sends_the_cached_service_token_of_the_identity_server()
    {
        await using var identityServer = await TestService.StartIdentityServer();
        var authority = identityServer.Urls.Single();
        var client = AddClient(new ServiceCollection(), authority, "secret", true).BuildServiceProvider().GetRequiredService<IEcho>();
        var wrongSecret = AddClient(new ServiceCollection(), authority, "wrong", true).BuildServiceProvider().GetRequiredService<IEcho>();
        var noToken = AddClient(new ServiceCollection(), authority, "secret", false).BuildServiceProvider().GetRequiredService<IEcho>();

        var first = await client.Authorization();

        // A service token is "Bearer " followed by 64 uppercase hex characters. The second call
        // must return the very same token.
        Assert.Matches("^Bearer [0-9A-F]{64}$", first);
        Assert.Equal(first, await client.Authorization());
        var error = await Assert.ThrowsAnyAsync<Exception>(() => wrongSecret.Authorization());
        // The identity server's refusal reaches the caller as the inner exception of the thrown
        // error.
        Assert.Equal("Unknown client or wrong secret", error.InnerException!.Message);
        // When the token flag is false, no header is sent at all and the echo is empty.
        Assert.Equal("", await noToken.Authorization());
    }

    [Theory]
    [InlineData(null, true, "user")]
    [InlineData(null, false, "none")]
    [InlineData("AllowInternalService", true, "user")]
    [InlineData("AllowInternalService", false, "service")]
    [InlineData("OnlyInternalService", true, "service")]
    [InlineData("Anonymous", true, "none")]
    public async Task Client_in_a_request_follows_the_auth_policy(string policy, bool signedIn, string expected)
    {
        await using var identityServer = await TestService.StartIdentityServer();
        using var service = await TestService.Start(endpoints =>
        {
            endpoints.MapGet("/signin", (HttpContext context) =>
            {
                var properties = new AuthenticationProperties();
                // Cookie sign-in stores "user-token" as the access token, which the client
                // forwards whenever it uses the user's token.
                properties.StoreTokens(new[] { new AuthenticationToken { Name = "access_token", Value = "user-token" } });
                return context.SignInAsync(new ClaimsPrincipal(new ClaimsIdentity("Cookies")), properties);
            });
            endpoints.MapGet("/call", (HttpContext context, IEcho client) =>
            {
                if (policy != null)
                {
                    // The policy is set per request in HttpContext.Items before the client is
                    // called. Without it, the default rule applies.
                    context.Items["AuthPolicy"] = policy;
                }
                return client.Authorization();
            });
        }, services: services => AddClient(services, identityServer.Urls.Single(), "secret", true));
        var http = service.GetTestClient();
        if (signedIn)
        {
            http.DefaultRequestHeaders.Add("Cookie", (await http.GetAsync("/signin")).Headers.GetValues("Set-Cookie"));
        }

        var authorization = await http.GetStringAsync("/call");

        // With no policy, the client forwards the user token or sends nothing.
        // AllowInternalService falls back to a service token when nobody is signed in,
        // OnlyInternalService sends the service token even for a signed-in user, and Anonymous
        // sends none.
        Assert.Matches(expected switch { "user" => "^Bearer user-token$", "service" => "^Bearer [0-9A-F]{64}$", _ => "^$" }, authorization);
    }

    [Theory]
    [InlineData("http://services", null, "http://services")]
    [InlineData(null, "http://nginx", "http://nginx")]
    public void Identity_server_section_overrides_the_client_section(string identityServerAuthority, string secondNginx, string authority)
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["ClientForIS4:ClientId"] = "client",
            ["ClientForIS4:Authority"] = secondNginx == null ? "http://client" : null,
            ["Services:IdentityServer:Authority"] = identityServerAuthority,
            ["Services:IdentityServer:SecondNginx"] = secondNginx
        }).Build();

        var settings = new ServiceCollection().AddBrinovioRefitDependencies(configuration, true)
            .BuildServiceProvider().GetRequiredService<IOptions<AccessTokenSettings>>().Value;

        Assert.Equal(authority, settings.Authority);
        Assert.Equal("client", settings.ClientId);
    }
}
