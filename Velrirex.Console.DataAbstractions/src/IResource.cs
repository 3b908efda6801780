/*
 * Marks a resource that has a Guid Id and a ResourceType.
 */
using System;

namespace Velrirex.Console.DataAbstractions
{
	public interface IResource
	{
		/// <summary>
		/// 资源Id
		/// </summary>
		Guid Id { get; set; }

		ResourceType ResourceType { get; set; }
	}
}
