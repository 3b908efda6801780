/*
 * Summarises a batch operation, where Total is computed from Success plus Failed (7 and 3 give 10)
 * and Errors pairs each failed item with its message.
 */
using System;
using System.Collections.Generic;

namespace Velrirex.Console.DataAbstractions
{
	public class BatchErrorItemDto
	{
		public ErrorItemDto ErrorItemData { get; set; }
		public string ErrorMessage { get; set; }
	}

	public class BatchResultDto
	{
		public int Total => Success + Failed;

		public int Success { get; set; }

		public int Failed { get; set; }

		public IList<BatchErrorItemDto> Errors { get; set; } = new List<BatchErrorItemDto>();
	}
}
