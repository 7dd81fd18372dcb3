/*
 * Exception that carries an ASP.NET Core ProblemDetails object, set at construction and
 * replaceable through its property.
 */
using Microsoft.AspNetCore.Mvc;
using System;

namespace BRINOVIO.Common.ErrorsHandler.Exceptions
{
    public class ProblemDetailsException : Exception
    {
        public ProblemDetails ProblemDetails { get; set; }

        public ProblemDetailsException(ProblemDetails problemDetails)
        {
            ProblemDetails = problemDetails;
        }
    }
}
