/*
 * Business error with an arbitrary Data payload: the public constructor sets Error level,
 * Business category and status 400, and the private constructor is kept for JSON deserialization.
 */
namespace BRINOVIO.Common.ErrorsHandler.Problems;

using BRINOVIO.Common.Exceptions;
using Newtonsoft.Json;

public class ErrorProblem : BrinovioProblemDetails
{
    [JsonConstructor]
    private ErrorProblem()
    {
    }

    public ErrorProblem(string detail, object data = null)
    {
        Title = "Ошибка";
        Type = ProblemTypes.ErrorProblem;
        Level = ErrorLevel.Error;
        Category = ProblemCategory.Business;
        Status = 400;
        Detail = detail;
        Data = data;
    }

    public object Data { get; set; }
}
