/*
 * Response envelope for one page of results. It holds the page's items and a NextPageLinkDTO with
 * the partition key and row key for the next query.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Velrirex.Console.DataAbstractions
{
	public class NextPageLinkDTO
	{
		#region Public Properties

		/// <summary>
		/// 分页查询下一条数据的partitionKey
		/// </summary>
		[Description("next query parameter partitionKey")]
		public string PartitionKey { get; set; }

		/// <summary>
		/// 分页查询下一条数据的rowkey
		/// </summary>
		[Description("next query parameter rowkey")]
		public string RowKey { get; set; }

		#endregion
	}

	public class PagedResponseDTO<TEntity>
	{
		/// <summary>
		/// Holds the partition key and row key that the next page query uses.
		/// </summary>
		public NextPageLinkDTO NextPage { get; set; }

		public IList<TEntity> Data { get; set; }
	}
}
