/*
 * Logs the start and end of every HTTP request as a UserActions journal entry. The request's
 * method, path and start time are stored in HttpContext.Items, and a Start entry is written before
 * the rest of the pipeline runs. The outcome comes from the response status or from a thrown
 * exception. The finish entry, with its duration, is always written in finally, and exceptions are
 * rethrown.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using System;
using System.Security.Authentication;
using System.Threading.Tasks;

namespace BRINOVIO.Common.Logger
{
    /// <summary>
    /// Логирование действий пользователя со страницами.
    /// </summary>
    public class UserActionsLoggerMiddleware : IMiddleware
    {
        private readonly ILoggerFactory _loggerFactory;

        public UserActionsLoggerMiddleware(ILoggerFactory loggerFactory)
        {
            _loggerFactory = loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory));
        }

        /// <summary>
        /// Middleware требует реализации метода InvokeAsync.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="next"></param>
        /// <returns></returns>
        public async Task InvokeAsync(HttpContext context, RequestDelegate next)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            // This must run first, because finally reads this item back to set FinishTime.
            CreateUserActionContext(context);

            LogStartAction(context);

            SecurityResult securityResult = SecurityResult.None;
            string resultDescription = null;

            try
            {
                string responseText = null;
                await next(context);
                (securityResult, resultDescription) = await ParseResponse(context, responseText);
            }
            catch (Exception ex)
            {
                (securityResult, resultDescription) = ParseException(ex);
                // The exception still reaches the rest of the pipeline. Only its classification is
                // kept for the finish entry.
                throw;
            }
            finally
            {
                ((UserActionLogDetail)context.Items[USER_ACTION_LOG_CONTEXT_KEY]).FinishTime = DateTime.Now;
                // FinishTime is set just before this call, because the duration is computed from
                // it.
                LogFinishAction(context, securityResult, resultDescription);
            }
        }

        #region Init

        const string USER_ACTION_LOG_CONTEXT_KEY = LogConstants.USERACTION_HTTPCONTEXT_KEY;

        static void CreateUserActionContext(HttpContext context)
        {
            var userActionContext = new UserActionLogDetail
            {
                HttpMethod = context.Request.Method,
                HttpPath = context.Request.Path,
                StartTime = DateTime.Now
            };

            context.Items[USER_ACTION_LOG_CONTEXT_KEY] = userActionContext;
        }
        #endregion

        #region Parse

        (SecurityResult, string) ParseException(Exception ex)
        {
            var secResult = SecurityResult.None;
            string resultDescription = null;
            // Authorization and authentication exceptions count as Denied. Every other exception
            // counts as Failed, and its message becomes the description.
            if (ex is UnauthorizedAccessException ||
                ex is AuthenticationException)
            {
                secResult = SecurityResult.Denied;
            }
            else
            {
                secResult = SecurityResult.Failed;
            }

            resultDescription = ex.Message;

            return (secResult, resultDescription);
        }

        async Task<(SecurityResult, string)> ParseResponse(HttpContext context, string responseText)
        {
            SecurityResult secResult = SecurityResult.None;
            string resultDescription = null;

            var statusCode = context.Response.StatusCode;

            if (statusCode > 399)
            {
                // With no response text, the standard reason phrase is used. For example, 404
                // gives "Not Found".
                if ((responseText?.Length ?? 0) == 0)
                {
                    resultDescription = ReasonPhrases.GetReasonPhrase(statusCode);
                }
                else
                {
                    resultDescription = responseText;
                }
            }

            // Status 401 or 403 gives Denied, other codes of 400 and above give Failed, and
            // anything lower, such as 200 or 302, gives Finish with "OK".
            if (statusCode == 401 || statusCode == 403)
            {
                secResult = SecurityResult.Denied;
            }
            else if (statusCode > 399)
            {
                secResult = SecurityResult.Failed;
            }
            else
            {
                secResult = SecurityResult.Finish;
                resultDescription = "OK";
            }

            return (secResult, resultDescription);
        }

        #endregion

        #region Log

        void LogStartAction(HttpContext context)
        {
            // The operation is "METHOD:path", for example "GET:/api/orders". The full path adds
            // scheme, host and query string.
            var eventOperation = $"{context.Request.Method}:{context.Request.Path}";
            var fullPath = $"{context.Request.Scheme}://{context.Request.Host}{context.Request.Path}{context.Request.QueryString}";

            var startActionMessage = "Начато выполнение: {FullPath:l}";

            _loggerFactory.CreateLogger<UserActionsLoggerMiddleware>()
                .UserActions(eventOperation, SecurityResult.Start)
                .Log(startActionMessage, fullPath);
        }

        void LogFinishAction(HttpContext context, SecurityResult securityResult, string resultDescription = null)
        {
            var eventOperation = $"{context.Request.Method}:{context.Request.Path}";

            var userActionContext = (UserActionLogDetail)context.Items[USER_ACTION_LOG_CONTEXT_KEY];

            // The duration uses local times. For example, a start at 10:00:00.000 and a finish at
            // 10:00:00.250 give 250 ms.
            var ms = (int)(userActionContext.FinishTime - userActionContext.StartTime).TotalMilliseconds;

            // Status code, content type and duration are put straight into the template text.
            // ResultDescription and UserActionDetail stay as named properties, and the detail
            // object is captured by structure.
            var finishActionMessage = 
                "Выполнение завершено с результатом: {ResultDescription:l}; "
                + $"StatusCode: {context.Response.StatusCode} {context.Response.ContentType}; Время выполнения: {ms} ms; " + "{@UserActionDetail}"
                ;

            _loggerFactory.CreateLogger<UserActionsLoggerMiddleware>()
                .UserActions(eventOperation, securityResult)
                .Log(finishActionMessage, resultDescription, userActionContext);
        }
        #endregion
    }
}
