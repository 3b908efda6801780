using System.Collections.Generic;

namespace Velrirex.Console.Framework.DTO
{
	/// <summary>
	/// Page request; PageIndex starts at 0.
	/// </summary>
	public class PagedListRequestDTO
	{
		public int PageIndex { get; set; }

		public virtual int PageSize { get; set; } = 10;
	}

	/// <summary>
	/// One page of a list; Count is the total over all pages.
	/// </summary>
	public class PagedListResponseDTO<T>
	{
		public int Count { get; set; }

		public IList<T> List { get; set; }
	}

	/// <summary>
	/// Marks a DTO that travels with the concurrency data of its entity.
	/// </summary>
	public interface IConcurrentDtoControl
	{
	}
}
