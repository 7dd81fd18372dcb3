/*
 * First stage of the service pipeline: an exception thrown by any later stage becomes a problem
 * through IExceptionHandler, is logged through IProblemDetailsLogger, and is answered with the
 * problem's status and the problem as JSON. Both services come from the request's services.
 */
using System;
using System.Threading.Tasks;
using BRINOVIO.Common.ErrorsHandler.Handlers;
using BRINOVIO.Common.ErrorsHandler.Logger;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace BRINOVIO.Common.ErrorsHandler
{
    public class ExceptionMiddleware
    {
        private readonly RequestDelegate _next;

        public ExceptionMiddleware(RequestDelegate next)
        {
            _next = next ?? throw new ArgumentNullException(nameof(next));
        }

        public async Task Invoke(HttpContext context, IExceptionHandler exceptionHandler, IProblemDetailsLogger problemDetailsLogger)
        {
            try
            {
                await _next(context);
            }
            catch (Exception ex)
            {
                var problem = exceptionHandler.Handle(ex);
                problemDetailsLogger.Log(problem, ex);

                context.Response.Clear();
                context.Response.StatusCode = problem.Status ?? StatusCodes.Status500InternalServerError;
                context.Response.ContentType = "application/problem+json";
                await context.Response.WriteAsync(JsonConvert.SerializeObject(problem));
            }
        }
    }
}
