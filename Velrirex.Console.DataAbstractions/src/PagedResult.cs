using System;
using System.Collections.Generic;

namespace Velrirex.Console.DataAbstractions
{
	/// <summary>
	/// Null last keys mean the data was the final page.
	/// </summary>
	public class PagedResult<TEntity>
	{
		/// <summary>
		/// 下一页开始的行
		/// </summary>
		public string LastRowKey { get; set; }

		/// <summary>
		/// 下一页开始的区
		/// </summary>
		public string LastPartitionKey { get; set; }

		/// <summary>
		/// 数据列表
		/// </summary>
		public IEnumerable<TEntity> Data { get; set; }
	}
}
