using System;

namespace Velrirex.Console.DataAbstractions
{
	/// <summary>
	/// Guid-keyed base for resources that belong to a department inside a company; each subclass
	/// fixes its ResourceType.
	/// </summary>
	public abstract class DepartmentResourceEntity : EntityBase, IDepartmentResource
	{
		#region Public Properties

		public abstract ResourceType ResourceType { get; set; }


		/// <summary>
		/// 部门Id
		/// </summary>
		public virtual Guid DepartmentId { get; set; }

		/// <summary>
		/// 父节点类型
		/// </summary>
		public virtual ResourceType ParentResourceType { get; set; }

		/// <summary>
		/// 父节点Id
		/// </summary>
		public virtual Guid ParentId { get; set; }


		/// <summary>
		/// 公司Id
		/// </summary>
		public virtual Guid CompanyId { get; set; }

		#endregion
	}


}
