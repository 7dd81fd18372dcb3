/*
 * Example service: the host's part in joining BRINOVIO.Common, and no more. GET /inn/{inn} checks
 * an INN and answers a bad one with a validation problem; a good one goes on to /inn/{inn}/inner
 * through the typed client, with the service token of the identity server.
 */
using BRINOVIO.Common.Configuration;
using BRINOVIO.Common.ErrorsHandler.Extensions;
using BRINOVIO.Common.ErrorsHandler.Handlers;
using BRINOVIO.Common.ErrorsHandler.Logger;
using BRINOVIO.Common.ErrorsHandler.Problems;
using BRINOVIO.Common.Logger;
using BRINOVIO.Common.Validations;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;
using Refit;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.UseBrinovioSerilog();

builder.Services.AddBrinovioRefitDependencies(builder.Configuration, true);
builder.Services.AddBrinovioRefit<IInnApi>(new Uri(builder.Configuration["Services:Example:BaseUri"]!));
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie();
builder.Services.AddHttpContextAccessor();
builder.Services.AddSingleton<IExceptionHandler, ExceptionHandler>();
builder.Services.AddTransient<IProblemDetailsLogger, ProblemDetailsLogger>();
builder.Services.AddTransient<UserActionsLoggerMiddleware>();
builder.Services.AddControllers();

var app = builder.Build();
TryCatchExtensions.CurrentExceptionHandler = app.Services.GetRequiredService<IExceptionHandler>();
app.UseBrinovioHttpHandlers();
app.UseMiddleware<UserActionsLoggerMiddleware>();
app.MapControllers();
app.Run();

public interface IInnApi
{
    [Get("/inn/{inn}/inner")]
    Task<InnResult> Inner(string inn);
}

public record InnResult(string Inn, string Authorization);

[Route("inn")]
public class InnController : Controller
{
    private readonly IInnApi _innApi;

    public InnController(IInnApi innApi)
    {
        _innApi = innApi;
    }

    [HttpGet("{inn}")]
    [ValidateActionParameters]
    public async Task<InnResult> Check([ValidateINN] string inn)
    {
        if (!ModelState.IsValid)
        {
            BrinovioProblems.ValidationsProblem("Проверьте параметры запроса", ModelState.ToDictionary(
                entry => entry.Key, entry => entry.Value!.Errors.Select(error => error.ErrorMessage).ToList()));
        }
        // The inner call goes with the service token, as no user token comes with this request.
        HttpContext.Items["AuthPolicy"] = "AllowInternalService";
        return await _innApi.Inner(inn);
    }

    [HttpGet("{inn}/inner")]
    public InnResult Inner(string inn) => new InnResult(inn, Request.Headers.Authorization.ToString());
}
