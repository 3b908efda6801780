/*
 * Describes a query by partition key and row-key prefix, with Count.
 */
using System;

namespace Velrirex.Console.DataAbstractions
{
	public interface IPrefixQuery
	{
		string GetPartitionKey();

		string GetRowKeyPrefix();

		string GetLastRowKey();

		long Count { get; }
	}
}
