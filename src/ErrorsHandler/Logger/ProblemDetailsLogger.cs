/*
 * Writes a problem to the log. The logger category comes from the type that threw the exception,
 * and the severity comes from the problem's level. Business and authentication problems go through
 * the BrinovioLogger wrappers, and everything else goes to the plain logger.
 */
namespace BRINOVIO.Common.ErrorsHandler.Logger;

using System;
using BRINOVIO.Common.Exceptions;
using BRINOVIO.Common.ErrorsHandler.Problems;
using BRINOVIO.Common.Logger;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public class ProblemDetailsLogger : IProblemDetailsLogger
{
    private ILogger _logger;
    private readonly ILoggerFactory _loggerFactory;

    private readonly IHttpContextAccessor _httpContextAccessor;

    public ProblemDetailsLogger(ILoggerFactory loggerFactory, IHttpContextAccessor httpContextAccessor)
    {
        _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
    }

    public void Log(ProblemDetailsEx problemDetails, Exception exception)
    {
        LogProblemDetails(problemDetails, exception);
    }

    private void LogProblemDetails(ProblemDetailsEx problemDetails, Exception exception)
    {
        // Methods in nested types are logged under their enclosing class. Otherwise the declaring
        // type is used, and this class is the fallback when there is no exception or no method.
        var contextName = exception?.TargetSite?.DeclaringType?.DeclaringType?.FullName ??
                          exception?.TargetSite?.DeclaringType?.FullName ?? typeof(ProblemDetailsLogger).FullName;

        // A new logger is made on every call because the category depends on the exception.
        _logger = _loggerFactory.CreateLogger(contextName);

        const string messageTemplate = "{@problemDetails}";

        // Only Warning logs as a warning, and every other level logs as Error.
        var level = problemDetails.Level == ErrorLevel.Warning ? LogLevel.Warning : LogLevel.Error;

        if (problemDetails is BrinovioProblemDetails {Category: ProblemCategory.Business})
            BrinovioLogger.Business(_logger, "LogProblemDetails-BusinessProblem")
                .Log(level, exception, messageTemplate, problemDetails);
        else if (problemDetails is BrinovioProblemDetails {Category: ProblemCategory.Authentication})
            BrinovioLogger.Auth(_logger, SecurityResult.Denied, "LogProblemDetails-AuthorizationProblem")
                .Log(exception, messageTemplate, problemDetails);
        else
            _logger.Log(level, exception, messageTemplate, problemDetails);
    }
}
