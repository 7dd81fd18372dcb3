/*
 * Business warning with an arbitrary Data payload: the public constructor sets Warning level,
 * Business category and status 400, and the private constructor is kept for JSON deserialization.
 */
namespace BRINOVIO.Common.ErrorsHandler.Problems;

using BRINOVIO.Common.Exceptions;
using Newtonsoft.Json;

public class WarningProblem : BrinovioProblemDetails
{
    [JsonConstructor]
    private WarningProblem()
    {
    }

    public WarningProblem(string detail, object data = null)
    {
        InitData(detail, data);
    }

    private void InitData(string detail, object data)
    {
        Title = "Предупреждение";
        Type = ProblemTypes.WarningProblem;
        Level = ErrorLevel.Warning;
        Category = ProblemCategory.Business;
        Status = 400;
        Detail = detail;
        Data = data;
    }

    public object Data { get; set; }
}
