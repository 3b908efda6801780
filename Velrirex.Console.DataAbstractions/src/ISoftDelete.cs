/*
 * Marks a type that holds an IsDeleted flag instead of being removed.
 */
using System;

namespace Velrirex.Console.DataAbstractions
{
	public interface ISoftDelete
	{
		bool IsDeleted { get; set; }
	}
}
