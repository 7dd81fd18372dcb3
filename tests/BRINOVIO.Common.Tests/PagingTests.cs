/*
 * Tests the paging helpers: an EF Core query paged asynchronously, a plain LINQ query that falls
 * back to synchronous paging, the JSON form of a page, and a limit-offset paged list.
 */
using BRINOVIO.Common.Collections;
using BRINOVIO.Common.Collections.Paging;
using BRINOVIO.Common.EF;
using Newtonsoft.Json;

namespace BRINOVIO.Common.Tests;

public class PagingTests
{
    private class Page : BasePagedList<Item>
    {
        public Page(IEnumerable<Item> rows, uint limit, uint offset, uint total) : base(rows, limit, offset, total) { }
        public Page(IEnumerable<Item> rows, PagingMeta meta) : base(rows, meta) { }
    }

    [Fact]
    public async Task EF_query_is_paged_asynchronously()
    {
        using var db = Item.Database(25);

        // Page index counts from 1. Page 3 of size 10 over 25 items skips 20 and returns 21 to 25,
        // and 25 / 10 rounded up gives 3 pages, with a previous page but no next one.
        var page = await db.Items.OrderBy(item => item.Id).GetPaginatedItemsAsync(3, 10);

        Assert.Equal(new[] { 21, 22, 23, 24, 25 }, page.Select(item => item.Id));
        Assert.Equal((25, 3, true, false, 21, 25), (page.PagingInfo.TotalCount, page.PagingInfo.TotalPages,
            page.PagingInfo.HasPreviousPage, page.PagingInfo.HasNextPage, page.PagingInfo.FirstItemOnPage, page.PagingInfo.LastItemOnPage));
    }

    [Fact]
    public async Task Plain_LINQ_query_falls_back_to_synchronous_paging()
    {
        var query = Enumerable.Range(1, 25).Select(id => new Item { Id = id }).AsQueryable();

        // An in-memory queryable has no asynchronous provider, yet the same method still pages it.
        var page = await query.GetPaginatedItemsAsync(1, 10);

        Assert.Equal(Enumerable.Range(1, 10), page.Select(item => item.Id));
        Assert.Equal((false, true, 1, 10), (page.PagingInfo.HasPreviousPage, page.PagingInfo.HasNextPage,
            page.PagingInfo.FirstItemOnPage, page.PagingInfo.LastItemOnPage));
    }

    [Fact]
    public void Page_JSON_holds_items_and_paging_numbers_without_derived_ones()
    {
        var page = new PaginatedItems<int>(new[] { 7 }, new PagingInfo { PageIndex = 2, PageSize = 1, TotalCount = 3 });

        // Only PageIndex, PageSize and TotalCount are written. After reading back, TotalPages is
        // computed again: 3 items at 1 per page gives 3.
        Assert.Equal("{\"PagingInfo\":{\"PageIndex\":2,\"PageSize\":1,\"TotalCount\":3},\"Items\":[7]}", JsonConvert.SerializeObject(page));
        Assert.Equal(3, JsonConvert.DeserializeObject<PaginatedItems<int>>(JsonConvert.SerializeObject(page)).PagingInfo.TotalPages);
    }

    [Fact]
    public void Paged_list_keeps_limit_offset_and_total()
    {
        var page = new Page(new[] { new Item() }, 10, 20, 25);

        Assert.Equal((10u, 20u, 25u), (page.Meta.Limit, page.Meta.Offset, page.Meta.Total));
        Assert.Single(page.Rows);
        // The rows must not be null, even with valid meta taken from another page.
        Assert.Throws<ArgumentNullException>(() => new Page(null, page.Meta));
    }
}
