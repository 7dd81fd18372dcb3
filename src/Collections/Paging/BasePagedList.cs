/*
 * Base for paged lists that pair rows with limit, offset and total counts, held in a struct whose
 * values are fixed at construction. Rows start as an empty list. Only the constructor taking
 * PagingMeta rejects null rows.
 */
using System;
using System.Collections.Generic;

namespace BRINOVIO.Common.Collections.Paging
{
	public abstract class BasePagedList<T> where T : class, new()
	{
		/*!
		 * @property {IEnumerable<T>} rows The rows of the paged list
		 */
		public IEnumerable<T> Rows { get; private set; } = new List<T>();

		/*!
		 * @property {PagingMeta} Meta The metadata of the paged list
		 */
		public PagingMeta Meta { get; private set; }

		/*!
		 * @constructor constructor
		 */
		protected BasePagedList() { }

		/*!
		 * @constructor constructor
		 * @param IEnumerable<T> rows The rows of the paged list
		 * @param uint limit  Limit count of elements
		 * @param uint offset Offset of the first element
		 * @param uint total Total count of elements
		 */
		public BasePagedList(IEnumerable<T> rows, uint limit, uint offset, uint total)
		{
			Rows = rows;
			// Offset counts elements, not pages: the third page of size 10 is limit 10, offset 20,
			// which covers elements 21 to 30.
			Meta = new PagingMeta(limit, offset, total);
		}

		/*!
		 * @constructor constructor
		 * @param PagingMeta meta Paged items metadata
		 */
		public BasePagedList(IEnumerable<T> rows, PagingMeta meta)
		{
			if (rows == null)
			{
				throw new ArgumentNullException(nameof(rows));
			}
			Rows = rows;
			Meta = meta;
		}
	}

	/*!
	 * @struct PagingMeta Contains information about a paged datasource
	 */
	public struct PagingMeta
	{
		/*!
		 * @constructor constructor
		 * @param uint limit  Limit count of elements
		 * @param uint offset Offset of the first element
		 * @param uint total Total count of elements
		 */
		public PagingMeta(uint limit, uint offset, uint total)
		{
			// Counts are unsigned, so they cannot be negative. A default PagingMeta, as left by
			// the protected constructor, has all three counts at zero.
			Limit = limit;
			Offset = offset;
			Total = total;
		}
		/*!
		 * @property {uint} Limit - Limit count of elements
		 */
		public uint Limit { get; private set; }

		/*!
		 * @property {uint} Offset - Offset of the first element
		 */
		public uint Offset { get; private set; }

		/*!
		 * @property {uint} Total - Total count of elements
		 */
		public uint Total { get; private set; }
	}
}
