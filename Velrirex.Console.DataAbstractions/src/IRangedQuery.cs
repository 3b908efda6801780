using System;

namespace Velrirex.Console.DataAbstractions
{
	/// <summary>
	/// Selects rows between two row keys inside one partition.
	/// </summary>
	public interface IRangedQuery
	{
		string GetPartitionKey();

		// ValueTuple<string, bool>， string is rowkey， bool isInclusive
		(string RowKey, bool IsInclusive) GetLowRowKey();

		(string RowKey, bool IsInclusive) GetHighRowKey();

		long Count { get; }
	}
}
