/*
 * Base problem response that defaults to Error level, Business category, status 400 and type
 * about:blank, writes both enums as names, and keeps unmatched JSON members in an extension
 * dictionary created on first read.
 */
using System.Collections.Generic;
using BRINOVIO.Common.Exceptions;

namespace BRINOVIO.Common.ErrorsHandler.Problems;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class BrinovioProblemDetails : ProblemDetailsEx
{

    private IDictionary<string, object> _extensions;

    [JsonConverter(typeof(StringEnumConverter))]
    public override ErrorLevel Level { get; set; } = ErrorLevel.Error;

    [JsonConverter(typeof(StringEnumConverter))]
    public ProblemCategory Category { get; set; } = ProblemCategory.Business;

    public BrinovioProblemDetails()
    {
        Type = "about:blank";
        Status = 400;
    }

    [JsonExtensionData]
    public override IDictionary<string, object> Extensions
    {
        get => _extensions ?? (_extensions = new Dictionary<string, object>());
        set => _extensions = value;
    }

    /// <summary>
    /// Converts by serializing to JSON and reading the text back as T, so only the members T can
    /// map carry over.
    /// </summary>
    public static T ConvertTo<T>(object old)
        where T : ProblemDetailsEx
    {
        return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(old));
    }
}
