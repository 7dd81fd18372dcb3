/*
 * Innermost handler of the typed clients: a failed response is read as a problem and thrown as a
 * ProblemDetailsException, and so is a request that could not be sent (a network problem, 502).
 * A successful response passes unchanged.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BRINOVIO.Common.ErrorsHandler.Exceptions;
using BRINOVIO.Common.ErrorsHandler.Problems;
using Newtonsoft.Json;

namespace BRINOVIO.Common.ErrorsHandler
{
    public class ErrorsMessageHandler : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            HttpResponseMessage response;
            try
            {
                response = await base.SendAsync(request, cancellationToken);
            }
            catch (HttpRequestException ex)
            {
                throw new ProblemDetailsException(new BrinovioProblemDetails
                {
                    Type = ProblemTypes.NetworkProblem,
                    Title = "Ошибка соединения",
                    Category = ProblemCategory.Application,
                    Status = 502,
                    Detail = ex.Message
                });
            }

            if (response.IsSuccessStatusCode)
            {
                return response;
            }

            var content = await response.Content.ReadAsStringAsync(cancellationToken);
            BrinovioProblemDetails problem = null;
            try
            {
                problem = JsonConvert.DeserializeObject<BrinovioProblemDetails>(content);
            }
            catch (JsonException)
            {
            }

            throw new ProblemDetailsException(problem ?? new BrinovioProblemDetails
            {
                Status = (int)response.StatusCode,
                Title = response.ReasonPhrase
            });
        }
    }
}
