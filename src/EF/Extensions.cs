/*
 * Extension helpers that turn an IQueryable into one page of results plus a total count, and
 * flatten a tree of IFlatable nodes into a single list by depth-first recursion. Paged results
 * come back wrapped in PaginatedItems.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using BRINOVIO.Common.Collections;
using BRINOVIO.Common.Interfaces;

namespace BRINOVIO.Common.EF
{
    public static class Extensions
    {
        /// <summary>
        /// Get paginated list for Queriable. It falls back to synchronous execution
        /// when the query provider doesn't support asynchronous operations
        /// </summary>
        public static async Task<PaginatedItems<T>> GetPaginatedItemsAsync<T>(
            this IQueryable<T> query, int pageIndex, int pageSize)
            where T : class
        {
            int count;
            List<T> items;
            try
            {
                 count = await query.CountAsync();
                 // Pages are 1-based: pageIndex 3 with pageSize 10 skips 20 rows and takes up to
                 // 10. The count runs as its own query before the page is fetched.
                 items = await query.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToListAsync();
            }
            catch (InvalidOperationException)
            {
                count = query.Count();
                items = query.Skip((pageIndex - 1) * pageSize).Take(pageSize).ToList();
            }
            return new PaginatedItems<T>(items, count, pageIndex, pageSize);
        }

        /// <summary>
        /// Convert tree like structure to flatten linear object list
        /// </summary>
        public static ICollection<T> ToFlatten<T>(this T obj) where T : IFlatable<T>
        {
            // The root comes first, then each child followed by its whole subtree: root A with
            // children B (which has child D) and C gives A, B, D, C.
            var result = new List<T>() { obj };
            MakeFlat(result, obj);
            return result;
        }

        private static void MakeFlat<T>(IList<T> AccumList, IFlatable<T> o) where T : IFlatable<T>
        {
            foreach (var child in o.Children)
            {
                AccumList.Add(child);
                MakeFlat(AccumList, child);
            }
        }
    }
}
