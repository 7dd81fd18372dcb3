/*
 * Read-only paging state: the page's index and size, and the total item count.
 */
namespace BRINOVIO.Common.Collections
{
    public interface IPagingInfo
    {
        int PageIndex { get; }
        int PageSize { get; }
        int TotalCount { get; }
    }
}
