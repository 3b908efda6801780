/*
 * Holds a list of entities with the last partition and row keys.
 */
using System;
using System.Collections.Generic;

namespace Velrirex.Console.DataAbstractions
{
	public class EntityQueryCacheDto<T>
	{
		public IList<T> Entities { get; set; }

		public string LastPartitionKey { get; set; }

		public string LastRowKey { get; set; }
	}
}
