/*
 * Tests error handling across services. Test service B answers each path kind with a problem, an
 * exception or a plain result, and service A calls B through a Refit typed client registered with
 * the library's helpers. The tests check B's status, problem type and level, and how the exception
 * is logged. They also check that A passes B's problem on, that A gives a network problem when B
 * is unreachable, and that TryCatch and AsTuple give a result or problem pair. Other tests check
 * the request culture and the user name on log events.
 */
using System.Globalization;
using System.Net;
using System.Security.Claims;
using BRINOVIO.Common.Configuration;
using BRINOVIO.Common.ErrorsHandler.Extensions;
using BRINOVIO.Common.ErrorsHandler.Handlers;
using BRINOVIO.Common.ErrorsHandler.Problems;
using BRINOVIO.Common.Exceptions;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using Refit;
using Serilog.Events;

namespace BRINOVIO.Common.Tests;

public class ErrorsTests
{
    public interface IServiceB
    {
        [Get("/b/{kind}")]
        Task<string> Get(string kind);
    }

    /// <summary>
    /// Service B: throws the problem or exception that the path names.
    /// </summary>
    private static Task<IHost> StartB() => TestService.Start(endpoints =>
    {
        endpoints.MapGet("/b/{kind}", (string kind) =>
        {
            switch (kind)
            {
                // The problem helpers are called as statements and are followed only by break. The
                // 400 that the test expects shows that these calls throw, and the error handler
                // turns them into responses.
                case "warning": BrinovioProblems.WarningProblem("Мало данных", new { Field = "x" }); break;
                case "validation": BrinovioProblems.ValidationsProblem("Неверно", new Dictionary<string, List<string>> { ["inn"] = new() { "Некорректный ИНН" } }); break;
                case "error": BrinovioProblems.ErrorProblem("Сбой", 42); break;
                case "denied": throw new UnauthorizedAccessException("Нет доступа");
                case "fail": throw new InvalidOperationException("boom");
                // A bare 404 without a problem body, which the typed client test expects to come
                // back as about:blank.
                case "missing": return Results.NotFound();
            }
            return Results.Text("ok");
        });
        endpoints.MapGet("/culture", () => CultureInfo.CurrentCulture.Name);
        // Claims with an empty value are dropped, so a case can sign in with only an email or only
        // a subject.
        endpoints.MapGet("/signin", (HttpContext context, string email, string sub) => context.SignInAsync(new ClaimsPrincipal(new ClaimsIdentity(
            new[] { new Claim("email", email), new Claim("sub", sub) }.Where(claim => claim.Value != ""), "Cookies"))));
    });

    /// <summary>
    /// Service A: calls B through its typed client and answers with what it got.
    /// </summary>
    private static Task<IHost> StartA(Func<HttpMessageHandler> toB, Uri b = null) => TestService.Start(
        endpoints => endpoints.MapGet("/a/{kind}", (string kind, IServiceB client) => client.Get(kind)),
        services: services =>
        {
            services.AddBrinovioRefitDependencies(new ConfigurationBuilder().Build(), false);
            // When toB is given, the primary handler is B's in-memory test server handler, so
            // requests to this address reach B without any network.
            var builder = services.AddBrinovioRefit<IServiceB>(b ?? new Uri("http://b"));
            if (toB != null)
            {
                builder.ConfigurePrimaryHttpMessageHandler(toB);
            }
        });

    private static async Task<(HttpStatusCode, JObject)> Get(IHost host, string path)
    {
        var response = await host.GetTestClient().GetAsync(path);
        var body = await response.Content.ReadAsStringAsync();
        // Only a body that starts with a brace is parsed as JSON. A plain-text answer gives null.
        return (response.StatusCode, body.StartsWith("{") ? JObject.Parse(body) : null);
    }

    [Theory]
    [InlineData("warning", 400, ProblemTypes.WarningProblem, "Warning", LogEventLevel.Warning, "Business")]
    [InlineData("validation", 400, ProblemTypes.ValidationProblem, "Warning", LogEventLevel.Warning, "Business")]
    [InlineData("error", 400, ProblemTypes.ErrorProblem, "Error", LogEventLevel.Error, "Business")]
    [InlineData("denied", 403, ProblemTypes.AuthorizationProblem, "Error", LogEventLevel.Warning, "Authentication")]
    [InlineData("fail", 500, ProblemTypes.ExceptionProblem, "Error", LogEventLevel.Error, "Application")]
    public async Task Service_answers_an_exception_with_its_problem_and_logs_it_by_category(
        string kind, int status, string type, string level, LogEventLevel logLevel, string journal)
    {
        using var b = await StartB();

        var (code, problem) = await Get(b, "/b/" + kind);

        Assert.Equal(status, (int)code);
        Assert.Equal(type, (string)problem["Type"]);
        Assert.Equal(level, (string)problem["Level"]);
        // Exactly one captured event at Warning or above may carry an exception. Its log level
        // follows the category rather than the problem level, so a denied access is logged as
        // Warning although its problem level is Error.
        var logged = Assert.Single(TestService.Captured, e => e.Exception != null && e.Level >= LogEventLevel.Warning);
        Assert.Equal(logLevel, logged.Level);
        Assert.Equal(journal, logged.Property("JournalType"));
    }

    [Fact]
    public async Task Service_pipeline_sets_russian_culture()
    {
        using var b = await StartB();

        // The culture is read inside a request, so this shows what the pipeline set for request
        // handling.
        Assert.Equal("ru-RU", await b.GetTestClient().GetStringAsync("/culture"));
    }

    [Theory]
    [InlineData("user@brinovio.tn", "", "user@brinovio.tn")]
    [InlineData("", "7c9e6679-7425-40de-944b-e07fc1f90ae7", "7c9e6679-7425-40de-944b-e07fc1f90ae7")]
    [InlineData("", "not-a-guid", "UnknownUser")]
    public async Task Log_events_of_a_signed_in_user_carry_the_user_name(string email, string sub, string userName)
    {
        using var b = await StartB();
        var client = b.GetTestClient();
        var signIn = await client.GetAsync($"/signin?email={email}&sub={sub}");
        // The auth cookie from sign-in is sent on every later request. Captured is cleared so that
        // only the events of the next request are checked.
        client.DefaultRequestHeaders.Add("Cookie", signIn.Headers.GetValues("Set-Cookie"));
        TestService.Captured.Clear();

        await client.GetAsync("/culture");

        var userActions = TestService.Captured.Where(e => e.Property("JournalType") == "UserActions").ToList();
        Assert.NotEmpty(userActions);
        // The cases show the name source: the email when present, otherwise a subject that parses
        // as a GUID, and UnknownUser for any other subject.
        Assert.All(userActions, e => Assert.Equal(userName, e.Property("UserName")));
    }

    [Theory]
    [InlineData("warning", 400, ProblemTypes.WarningProblem, "Data")]
    [InlineData("validation", 400, ProblemTypes.ValidationProblem, "Errors")]
    [InlineData("error", 400, ProblemTypes.ErrorProblem, "Data")]
    [InlineData("missing", 404, "about:blank", null)]
    public async Task Typed_client_turns_the_downstream_problem_into_the_callers_problem(string kind, int status, string type, string payload)
    {
        using var b = await StartB();
        using var a = await StartA(() => b.GetTestServer().CreateHandler());

        var (code, problem) = await Get(a, "/a/" + kind);
        // B is asked directly for its original problem, which A's answer must repeat.
        var (_, original) = await Get(b, "/b/" + kind);

        Assert.Equal(status, (int)code);
        Assert.Equal(type, (string)problem["Type"]);
        if (payload != null)
        {
            // The Data or Errors payload and the Detail must pass through unchanged. The 404 case
            // has no such payload and only gets the default title.
            Assert.Equal(original[payload], problem[payload]);
            Assert.Equal(original["Detail"], problem["Detail"]);
        }
        else
        {
            Assert.Equal("Not Found", (string)problem["Title"]);
        }
    }

    [Fact]
    public async Task Typed_client_gives_a_network_problem_when_the_downstream_service_is_down()
    {
        // Nothing listens on the port from ClosedPort, so A cannot connect to B and must answer
        // 502 with a network problem.
        using var a = await StartA(null, new Uri($"http://127.0.0.1:{TestService.ClosedPort()}"));

        var (code, problem) = await Get(a, "/a/warning");

        Assert.Equal(HttpStatusCode.BadGateway, code);
        Assert.Equal(ProblemTypes.NetworkProblem, (string)problem["Type"]);
    }

    [Fact]
    public async Task TryCatch_gives_the_result_or_the_downstream_problem()
    {
        using var b = await StartB();
        using var a = await StartA(() => b.GetTestServer().CreateHandler());
        var client = a.Services.GetRequiredService<IServiceB>();
        // TryCatch without an argument uses the static CurrentExceptionHandler set here, while the
        // second call passes its own handler.
        TryCatchExtensions.CurrentExceptionHandler = new ExceptionHandler();

        var (result, none) = await client.Get("ok").TryCatch();
        var (nothing, problem) = await client.Get("validation").TryCatch(new ExceptionHandler());

        Assert.Equal(("ok", null), (result, none));
        Assert.Null(nothing);
        Assert.Equal(ProblemTypes.ValidationProblem, problem.Type);
        // ConvertTo turns the general problem back into a ValidationsProblem so that its per-field
        // Errors can be read.
        Assert.Equal(new[] { "Некорректный ИНН" }, BrinovioProblemDetails.ConvertTo<ValidationsProblem>(problem).Errors["inn"]);
    }

    [Fact]
    public async Task AsTuple_gives_the_problem_of_a_plain_refit_call()
    {
        using var b = await StartB();
        var client = RestService.For<IServiceB>(b.GetTestClient());

        var (result, problem) = await client.Get("validation").AsTuple();
        // This plain Refit client points at a port with no listener, and AsTuple reports the
        // failure as status 502 instead of throwing.
        var (_, down) = await RestService.For<IServiceB>($"http://127.0.0.1:{TestService.ClosedPort()}").Get("ok").AsTuple();

        Assert.Null(result);
        Assert.Equal(400, problem.Status);
        Assert.Equal(new[] { "Некорректный ИНН" }, BrinovioProblemDetails.ConvertTo<ValidationsProblem>(problem).Errors["inn"]);
        Assert.Equal(502, down.Status);
        // A successful call gives the result paired with a null problem.
        Assert.Equal(("ok", null), await client.Get("ok").AsTuple());
    }
}
