/*
 * Checks that automatic token management refreshes cookie-stored tokens and revokes the refresh
 * token on sign-out. A local identity server issues the initial tokens, a sign-in endpoint stores
 * them in the cookie with an expiry thirty seconds away, and each later request carries the cookie
 * the previous response set. The test expects the first read to renew the refresh token and reset
 * the cookie, the second to leave both unchanged, and the renewed token to be rejected after
 * sign-out.
 */
using IdentityModel.AspNetCore;
using IdentityModel.Client;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using System.Globalization;
using System.Security.Claims;

namespace BRINOVIO.Common.Tests;

public class TokenManagementTests
{
    [Fact]
    public async Task Cookie_tokens_near_expiry_are_refreshed_and_the_refresh_token_revoked_on_sign_out()
    {
        await using var identityServer = await TestService.StartIdentityServer();
        // The server was bound to port 0, so its one actual address can only be read after start.
        var authority = identityServer.Urls.Single();
        using var service = await TestService.Start(endpoints =>
        {
            endpoints.MapGet("/signin", (HttpContext context, string accessToken, string refreshToken) =>
            {
                var properties = new AuthenticationProperties();
                // Round-trip format with invariant culture keeps expires_at parseable whatever the
                // current culture is.
                properties.StoreTokens(new[]
                {
                    new AuthenticationToken { Name = "access_token", Value = accessToken },
                    new AuthenticationToken { Name = "refresh_token", Value = refreshToken },
                    new AuthenticationToken { Name = "expires_at", Value = DateTimeOffset.UtcNow.AddSeconds(30).ToString("o", CultureInfo.InvariantCulture) }
                });
                // A ClaimsIdentity with an authentication type counts as authenticated, so the
                // cookie handler accepts the sign-in.
                return context.SignInAsync(new ClaimsPrincipal(new ClaimsIdentity("Cookies")), properties);
            });
            endpoints.MapGet("/token", Task<string> (HttpContext context) => context.GetTokenAsync("refresh_token"));
            endpoints.MapGet("/signout", (HttpContext context) => context.SignOutAsync("Cookies"));
        }, services: services => services.AddAuthentication(options => options.DefaultChallengeScheme = "oidc")
            .AddOpenIdConnect("oidc", options =>
            {
                options.Authority = authority;
                options.RequireHttpsMetadata = false;
                options.ClientId = "test";
                options.ClientSecret = "secret";
            })
            .AddAutomaticTokenManagement());
        var tokens = new System.Net.Http.HttpClient();
        // The test relies on this response carrying a refresh token as well as an access token.
        var initial = await tokens.RequestClientCredentialsTokenAsync(new ClientCredentialsTokenRequest
        {
            Address = authority + "/connect/token", ClientId = "test", ClientSecret = "secret"
        });
        var http = service.GetTestClient();
        var signIn = await http.GetAsync($"/signin?accessToken={initial.AccessToken}&refreshToken={initial.RefreshToken}");

        var refreshed = await Send(http, "/token", signIn);
        var renewedRefreshToken = await refreshed.Content.ReadAsStringAsync();
        // The refreshed cookie now holds a later expiry, so this read is expected neither to
        // refresh nor to set a cookie.
        var again = await Send(http, "/token", refreshed);
        await Send(http, "/signout", refreshed);

        Assert.NotEqual(initial.RefreshToken, renewedRefreshToken);
        Assert.Equal(renewedRefreshToken, await again.Content.ReadAsStringAsync());
        Assert.False(again.Headers.Contains("Set-Cookie"));
        var afterSignOut = await tokens.RequestRefreshTokenAsync(new RefreshTokenRequest
        {
            Address = authority + "/connect/token", ClientId = "test", ClientSecret = "secret", RefreshToken = renewedRefreshToken
        });
        Assert.Equal("invalid_grant", afterSignOut.Error);
    }

    /// <summary>
    /// Sends the request with the cookie that the earlier response set.
    /// </summary>
    private static Task<HttpResponseMessage> Send(System.Net.Http.HttpClient http, string path, HttpResponseMessage withCookieOf)
    {
        // Only the name=value part before the first semicolon of each Set-Cookie is sent;
        // GetValues throws if the earlier response set no cookie.
        var request = new HttpRequestMessage(HttpMethod.Get, path);
        request.Headers.Add("Cookie", withCookieOf.Headers.GetValues("Set-Cookie").Select(cookie => cookie.Split(';')[0]));
        return http.SendAsync(request);
    }
}
