/*
 * Throw helpers: each one builds the matching kind of problem and raises it inside a
 * ProblemDetailsException, so none of them ever returns normally.
 */
using System.Collections.Generic;
using BRINOVIO.Common.ErrorsHandler.Exceptions;

namespace BRINOVIO.Common.ErrorsHandler.Problems;

public static class BrinovioProblems
{
    public static void ThrowProblem(BrinovioProblemDetails p)
    {
        throw new ProblemDetailsException(p);
    }

    public static void ValidationsProblem(string detail, IDictionary<string, List<string>> errors)
    {
        ThrowProblem(new ValidationsProblem(detail, errors));
    }

    public static void ErrorProblem(string detail, object data = null)
    {
        ThrowProblem(new ErrorProblem(detail, data));
    }

    public static void WarningProblem(string detail, object data = null)
    {
        ThrowProblem(new WarningProblem(detail, data));
    }
}
