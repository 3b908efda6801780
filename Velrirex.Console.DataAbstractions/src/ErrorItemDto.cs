/*
 * Identifies a failed item by its Guid Id and its Name.
 */
using System;

namespace Velrirex.Console.DataAbstractions
{
	public class ErrorItemDto
	{
		public Guid Id { get; set; }

		public string Name { get; set; }
	}
}
