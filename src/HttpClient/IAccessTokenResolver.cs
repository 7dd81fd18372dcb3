/*
 * Contract for asynchronously producing an access token as a string.
 */
using System.Threading.Tasks;

namespace BRINOVIO.Common.HttpClient
{
    public interface IAccessTokenResolver
    {
        Task<string> GetAccessToken();
    }
}
