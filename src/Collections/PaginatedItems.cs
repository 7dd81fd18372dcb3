/*
 * Wraps one page of items together with its paging numbers for JSON output. Page counts and item
 * positions are derived from PageIndex, PageSize and TotalCount, and those derived values are
 * marked IgnoreDataMember.
 */
using System.Collections.Generic;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Runtime.Serialization;

namespace BRINOVIO.Common.Collections
{
    [JsonObject]
    public class PaginatedItems<T> : IEnumerable<T>
    {
        [JsonProperty]
        public IEnumerable<T> Items { get; set; }

        [JsonProperty]
        public PagingInfo PagingInfo = new PagingInfo();

        public PaginatedItems() { }

        public PaginatedItems(IEnumerable<T> items, int count, int pageIndex, int pageSize)
        {
            PagingInfo.PageIndex = pageIndex;
            PagingInfo.PageSize = pageSize;
            PagingInfo.TotalCount = count;
            Items = items;
        }

        public PaginatedItems(IEnumerable<T> items, IPagingInfo pageInfo)
        {
            PagingInfo.PageIndex = pageInfo.PageIndex;
            PagingInfo.PageSize = pageInfo.PageSize;
            PagingInfo.TotalCount = pageInfo.TotalCount;
            Items = items;
        }

        /// <summary>
        /// Enumeration forwards to Items, so an instance built by the parameterless constructor,
        /// whose Items is null, throws when enumerated.
        /// </summary>
        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    public class PagingInfo : IPagingInfo
    {
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public int TotalCount { get; set; }

        public PagingInfo()
        { }

        [IgnoreDataMember]
        public int TotalPages => (int)Math.Ceiling(TotalCount / (double)PageSize);

        [IgnoreDataMember]
        public bool HasPreviousPage => PageIndex > 1;
        [IgnoreDataMember]
        public bool HasNextPage => PageIndex < TotalPages;
        [IgnoreDataMember]
        public int FirstItemOnPage => (PageIndex - 1) * PageSize + 1;
        [IgnoreDataMember]
        public int LastItemOnPage => Math.Min(PageIndex * PageSize, TotalCount);
    }
}
