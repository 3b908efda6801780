using System;

namespace Velrirex.Console.DataAbstractions
{
	/// <summary>
	/// Links a node to its parent by type and Id.
	/// </summary>
	public interface IHierarchical
	{
		/// <summary>
		/// 父节点类型
		/// </summary>
		ResourceType ParentResourceType { get; set; }

		/// <summary>
		/// 父节点Id
		/// </summary>
		Guid ParentId { get; set; }
	}
}
