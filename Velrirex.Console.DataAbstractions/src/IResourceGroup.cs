/*
 * Marks a type that carries the Guid of its resource group.
 */
using System;

namespace Velrirex.Console.DataAbstractions
{
	public interface IResourceGroup
	{
		Guid ResourceGroupId { get; set; }
	}
}
