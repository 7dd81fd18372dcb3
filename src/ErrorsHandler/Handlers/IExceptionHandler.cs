/*
 * Contract for turning any exception into a ProblemDetailsEx description.
 */
using System;
using BRINOVIO.Common.Exceptions;

namespace BRINOVIO.Common.ErrorsHandler.Handlers
{
    public interface IExceptionHandler
    {
        ProblemDetailsEx Handle(Exception ex);
    }
}
