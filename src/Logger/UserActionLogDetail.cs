/*
 * Holds one request's method, path and local start and finish times, kept in HttpContext.Items for
 * logging.
 */
using System;

namespace BRINOVIO.Common.Logger
{
    /// <summary>
    /// Детали выполнения действия пользователя.
    /// </summary>
    public class UserActionLogDetail
    {
        public string HttpMethod { get; set; }

        public string HttpPath { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime FinishTime { get; set; }
    }
}
