/*
 * Turns an awaited task into a (result, problem) tuple instead of letting it throw. A connection
 * failure, where the exception or its inner exception is an HttpRequestException, becomes a 502
 * problem. A Refit ApiException has its response body parsed as JSON into ProblemDetailsEx, with a
 * fallback that carries the raw body and HTTP status. Any other exception becomes a 422 problem.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using BRINOVIO.Common.Exceptions;

namespace BRINOVIO.Common.ErrorsHandler.Extensions
{
    public static class RefitDecoratorInvokeExtensions
    {
        public static async Task<(T, ProblemDetailsEx)> AsTuple<T>(this Task<T> task)
        {
            try
            {
                // On success the problem slot is null, so callers test it to tell success from
                // failure.
                return (await task, null);
            }
            catch (Exception ex) when (ex is System.Net.Http.HttpRequestException || ex.InnerException is System.Net.Http.HttpRequestException)
            {
                return (default, new ProblemDetailsEx()
                {
                    Level = ErrorLevel.Error,
                    Status = 502,
                    Type = "Http request error",
                    Detail = ex.Message,
                    Title = "Ошибка соединения"
                });
            }
            catch (Exception ex)
            {
                ProblemDetailsEx problem = null;

                if (ex is Refit.ApiException apiException)
                {
                    if (IsPropertyExist(apiException, "Content"))
                    {
                        // Parse errors yield null rather than throwing, so an unparsable body, or
                        // a JSON null, falls through to the fallback below.
                        problem = DeserializeContent<ProblemDetailsEx>(apiException.Content);

                        if (problem == null)
                        {
                            problem = new ProblemDetailsEx();
                            problem.Level = ErrorLevel.Error;
                            problem.Detail = apiException.Content;
                            problem.Type = "Application error";
                            problem.Title = "Ошибка десериализации ответа сервера";
                            // The status code enum is cast to its numeric value; for example,
                            // NotFound gives 404.
                            problem.Status = (int?)apiException.StatusCode;
                        }
                    }
                }
                else
                {
                    //неизвестная ошибка
                    problem = new ProblemDetailsEx()
                    {
                        Level = ErrorLevel.Error,
                        Status = 422,
                        Type = "Http request error",
                        Detail = ex.Message,
                        Title = "Неизвестная ошибка"
                    };
                }

                return (default, problem);
            }
        }

        private static bool IsPropertyExist(dynamic obj, string name)
        {
            if (obj is System.Dynamic.ExpandoObject)
                return ((System.Collections.Generic.IDictionary<string, object>)obj).ContainsKey(name);

            // For ordinary objects, any public member of the runtime type with that name counts,
            // not only properties.
            return obj.GetType().GetMember(name).Length > 0;
        }

        private static T DeserializeContent<T>(string content)
        {
            // A string target skips parsing and returns the content unchanged.
            if (typeof(T) == typeof(string))
                return (T)(object)content;

            try
            {
                return JsonConvert.DeserializeObject<T>(content);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
