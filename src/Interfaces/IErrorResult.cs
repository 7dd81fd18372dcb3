/*
 * Contract for a result that reports success or error with a description.
 */
namespace BRINOVIO.Common.Interfaces
{
    public interface IErrorResult
    {
        string ErrorDescription { get; }

        bool IsError { get; }
        bool IsSuccess { get; }
        
    }
}
