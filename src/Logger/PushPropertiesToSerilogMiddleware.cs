/*
 * Tags every log event written during the rest of the request pipeline with a UserName property.
 * An authenticated user is named by email, else by GUID, else as UnknownUser, and anyone else is
 * Anonymous. The property is removed when the using block ends, after the downstream pipeline
 * completes.
 */
using Serilog.Context;
using System;
using System.Threading.Tasks;
using BRINOVIO.Common.Extensions;

namespace BRINOVIO.Common.Logger
{
    public class PushPropertiesToSerilogMiddleware
    {
        private Microsoft.AspNetCore.Http.RequestDelegate _next;

        public PushPropertiesToSerilogMiddleware(Microsoft.AspNetCore.Http.RequestDelegate next)
        {
            if (next == null)
                throw new ArgumentNullException(nameof(next));

            _next = next;
        }

        public async Task Invoke(Microsoft.AspNetCore.Http.HttpContext context)
        {
            if (context == null)
                throw new ArgumentNullException(nameof(context));

            string userName = "Anonymous";
            if (context.User.Identity.IsAuthenticated)
            {
                userName = context.User.GetUserEmail() ?? context.User.GetUserGUID()?.ToString() ?? "UnknownUser";
                    
            }

            using (LogContext.PushProperty(LogConstants.USER_NAME, userName))
            {
                await _next.Invoke(context);
            }
        }
    }
}
