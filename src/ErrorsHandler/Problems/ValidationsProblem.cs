/*
 * Validation problem that holds a list of error messages per field. Every public constructor goes
 * through InitData, which sets the title, type, Warning level, Business category and status 400.
 * The private JSON constructor lets deserialization fill the members instead.
 */
namespace BRINOVIO.Common.ErrorsHandler.Problems;

using BRINOVIO.Common.Exceptions;
using Newtonsoft.Json;
using System.Collections.Generic;


public class ValidationsProblem: BrinovioProblemDetails
{
    private IDictionary<string, List<string>> _errors;

    [JsonConstructor]
    private ValidationsProblem()
    {
    }

    public ValidationsProblem(string detail)
    {
        InitData(detail, new Dictionary<string, List<string>>());
    }

    public ValidationsProblem(IDictionary<string, List<string>> errors)
    {
        InitData("Смотрите список ошибок для получения подробностей", errors);
    }

    public ValidationsProblem(string detail, IDictionary<string, List<string>> errors)
    {
        InitData(detail, errors);
    }

    private void InitData(string detail, IDictionary<string, List<string>> errors)
    {
        Title = "Некорректные данные.";
        Type = ProblemTypes.ValidationProblem;
        Level = ErrorLevel.Warning;
        Category = ProblemCategory.Business;
        Status = 400;
        Detail = detail;
        Errors = errors;
    }

    public IDictionary<string, List<string>> Errors
    {
        // The dictionary is created empty on first read, so reading never returns null, even after
        // null was assigned.
        get => _errors ?? (_errors = new Dictionary<string, List<string>>());
        set => _errors = value;
    }
}
