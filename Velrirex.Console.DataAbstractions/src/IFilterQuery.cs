/*
 * Describes a filtered, ordered query starting from partition and row keys.
 */
using System;

namespace Velrirex.Console.DataAbstractions
{
	public interface IFilterQuery
	{
		string GetFilter();

		string GetOrderByProperty();

		bool GetIsDesc();

		string GetPartitionKey();

		string GetLastRowKey();

		long Count { get; }
	}
}
