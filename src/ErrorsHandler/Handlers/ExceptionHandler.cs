/*
 * Turns an exception into a problem. A ProblemDetailsException gives its own problem, also when a
 * Refit client wrapped it as the InnerException; access errors give an authorization problem
 * (403), and anything else a system problem (500) with the exception's message.
 */
using System;
using System.Security.Authentication;
using BRINOVIO.Common.ErrorsHandler.Exceptions;
using BRINOVIO.Common.ErrorsHandler.Problems;
using BRINOVIO.Common.Exceptions;

namespace BRINOVIO.Common.ErrorsHandler.Handlers
{
    public class ExceptionHandler : IExceptionHandler
    {
        public ProblemDetailsEx Handle(Exception ex)
        {
            if ((ex as ProblemDetailsException ?? ex.InnerException as ProblemDetailsException) is { } problemException)
            {
                return problemException.ProblemDetails as ProblemDetailsEx
                       ?? BrinovioProblemDetails.ConvertTo<BrinovioProblemDetails>(problemException.ProblemDetails);
            }

            if (ex is UnauthorizedAccessException || ex is AuthenticationException)
            {
                return new BrinovioProblemDetails
                {
                    Type = ProblemTypes.AuthorizationProblem,
                    Title = "Доступ запрещен",
                    Category = ProblemCategory.Authentication,
                    Status = 403,
                    Detail = ex.Message
                };
            }

            return new BrinovioProblemDetails
            {
                Type = ProblemTypes.ExceptionProblem,
                Title = "Системная ошибка",
                Category = ProblemCategory.Application,
                Status = 500,
                Detail = ex.Message
            };
        }
    }
}
