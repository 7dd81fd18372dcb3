/*
 * Awaits a task and converts any exception into a ProblemDetailsEx through a pluggable handler,
 * returning it instead of throwing. Every overload funnels into one that takes a Func<Exception,
 * ProblemDetailsEx>. The overloads without a handler argument use a handler kept in one static
 * field shared process-wide, which must be assigned before they are called.
 */
using System;
using System.Threading.Tasks;
using BRINOVIO.Common.ErrorsHandler.Handlers;
using BRINOVIO.Common.Exceptions;

namespace BRINOVIO.Common.ErrorsHandler.Extensions
{
    public static class TryCatchExtensions
    {
        private static IExceptionHandler _handler;

        public static IExceptionHandler CurrentExceptionHandler
        {
            get
            {
                // Reading before assignment throws, so missing setup fails at the first TryCatch
                // call rather than as a null dereference.
                if (_handler == null)
                    throw new InvalidOperationException("ExceptionHandler не назначен. Назначте его в Startup.");

                return _handler;
            }

            set { _handler = value; }
        }

        public static async Task<(T, ProblemDetailsEx)> TryCatch<T>(this Task<T> task)
        {
            // The handler is fetched before awaiting, so an unset handler throws even if the task
            // would have succeeded.
            var handler = CurrentExceptionHandler;
            return await task.TryCatch(handler.Handle);
        }

        public static async Task<(T, ProblemDetailsEx)> TryCatch<T>(this Task<T> task,
            IExceptionHandler handler)
        {
            return await task.TryCatch(handler.Handle);
        }

        public static async Task<(T, ProblemDetailsEx)> TryCatch<T>(this Task<T> task,
            Func<Exception, ProblemDetailsEx> exceptionHandlerFunc)
        {
            try
            {
                return (await task, null);
            }
            catch (Exception ex)
            {
                var problem = exceptionHandlerFunc.Invoke(ex);
                // Whatever the handler returns becomes the problem, and the result slot holds
                // default(T).
                return (default, problem);
            }
        }

        /// <summary>
        /// Try execute any task
        /// </summary>
        /// <param name="task"></param>
        /// <returns>
        /// ProblemDetailsEx instance. null if task is successfull.
        /// </returns>
        public static async Task<ProblemDetailsEx> TryCatch(this Task task)
        {
            var handler = CurrentExceptionHandler;
            return await task.TryCatch(handler.Handle);
        }

        public static async Task<ProblemDetailsEx> TryCatch(this Task task,
            IExceptionHandler handler)
        {
            return await task.TryCatch(handler.Handle);
        }

        public static async Task<ProblemDetailsEx> TryCatch(this Task task,
            Func<Exception, ProblemDetailsEx> exceptionHandler)
        {
            try
            {
                await task;
                // Null signals success; a non-null value can only come from the handler.
                return null;
            }
            catch (Exception ex)
            {
                return exceptionHandler.Invoke(ex);
            }
        }
    }
} 
