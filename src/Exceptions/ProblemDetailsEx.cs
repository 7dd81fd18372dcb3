/*
 * A problem response with a level. Extensions hides the base dictionary with a virtual one that
 * Newtonsoft.Json fills with the JSON members no property takes, so a problem read back from JSON
 * keeps them. The base dictionary stays empty; Newtonsoft.Json still writes it as "Extensions".
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace BRINOVIO.Common.Exceptions
{
    public class ProblemDetailsEx : ProblemDetails
    {
        public virtual ErrorLevel Level { get; set; }

        [JsonExtensionData]
        public new virtual IDictionary<string, object> Extensions { get; set; } = new Dictionary<string, object>();
    }
}
