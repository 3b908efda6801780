/*
 * Pairs a fetched entity with its ETag and a Success flag.
 */
using System;

namespace Velrirex.Console.DataAbstractions
{
	public class EntityGetCacheDto<TEntity>
	{
		public TEntity Entity { get; set; }

		public string ETag { get; set; }

		public bool Success { get; set; }
	}
}
