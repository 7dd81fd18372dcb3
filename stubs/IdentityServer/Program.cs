/*
 * Stand-in for the identity server, which can't be had here. It serves what the library asks of
 * it and no more: the discovery document, the token endpoint for the client_credentials and
 * refresh_token grants, and the revocation endpoint. Clients and secrets come from its settings
 * (Clients), tokens are random, with expires_in from ExpiresIn. Every token response also carries a
 * new refresh token; a refresh token is good for one refresh. No users, no user interface.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;

IdentityServerStub.Build(args).Run();

public static class IdentityServerStub
{
    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var expiresIn = app.Configuration.GetValue<int>("ExpiresIn");
        var clients = app.Configuration.GetSection("Clients").GetChildren()
            .ToDictionary(client => client["ClientId"]!, client => client["ClientSecret"]);
        var refreshTokens = new ConcurrentDictionary<string, string>();

        app.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
        {
            var issuer = $"{request.Scheme}://{request.Host}";
            return Results.Json(new Dictionary<string, object>
            {
                ["issuer"] = issuer,
                ["token_endpoint"] = issuer + "/connect/token",
                ["revocation_endpoint"] = issuer + "/connect/revocation",
                ["grant_types_supported"] = new[] { "client_credentials", "refresh_token" }
            });
        });

        app.MapPost("/connect/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var clientId = Authenticate(request, form, clients);
            if (clientId == null)
            {
                return Error("invalid_client", "Unknown client or wrong secret");
            }
            switch (form["grant_type"].ToString())
            {
                case "client_credentials":
                    break;
                case "refresh_token":
                    var refreshToken = form["refresh_token"].ToString();
                    if (!refreshTokens.TryGetValue(refreshToken, out var owner) || owner != clientId
                        || !refreshTokens.TryRemove(refreshToken, out _))
                    {
                        return Error("invalid_grant", "Unknown or revoked refresh token");
                    }
                    break;
                default:
                    return Error("unsupported_grant_type", null);
            }
            var newRefreshToken = NewToken();
            refreshTokens[newRefreshToken] = clientId;
            return Results.Json(new
            {
                access_token = NewToken(),
                token_type = "Bearer",
                expires_in = expiresIn,
                refresh_token = newRefreshToken
            });
        });

        app.MapPost("/connect/revocation", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var clientId = Authenticate(request, form, clients);
            if (clientId == null)
            {
                return Error("invalid_client", "Unknown client or wrong secret");
            }
            var token = form["token"].ToString();
            if (refreshTokens.TryGetValue(token, out var owner) && owner == clientId)
            {
                refreshTokens.TryRemove(token, out _);
            }
            return Results.Ok();
        });

        return app;
    }

    /// <summary>
    /// The client id, when the Basic header or the form's client_id and client_secret name a known
    /// client with its secret; else null.
    /// </summary>
    private static string? Authenticate(HttpRequest request, IFormCollection form, Dictionary<string, string?> clients)
    {
        string? id = form["client_id"], secret = form["client_secret"];
        var header = request.Headers.Authorization.ToString();
        if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
        {
            var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header[6..])).Split(':', 2);
            id = Uri.UnescapeDataString(pair[0]);
            secret = Uri.UnescapeDataString(pair[1]);
        }
        return id != null && clients.TryGetValue(id, out var known) && known == secret ? id : null;
    }

    private static IResult Error(string error, string? description)
        => Results.Json(new { error, error_description = description }, statusCode: 400);

    private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
}
