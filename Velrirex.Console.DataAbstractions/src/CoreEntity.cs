using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Velrirex.Console.DataAbstractions
{
	/// <summary>
	/// Adds tenant, resource group and audit fields to an entity with a comparable key.
	/// </summary>
	public class CoreEntity<TIdentity> : Entity<TIdentity>, IMultiTenant, IResourceGroup where TIdentity : IComparable<TIdentity>, IEquatable<TIdentity>
	{
		#region Table Storage MultiTenant only


		/// <summary>
		/// Only table storage uses this as its tenant partition.
		/// </summary>
		public Guid TenantId { get; set; }

		#endregion

		#region Redis MultiTenant + ResourceGroup

		/// <summary>
		/// The Redis store partitions by tenant plus resource group.
		/// </summary>
		public Guid ResourceGroupId { get; set; }

		#endregion

		#region API Properties

		/// <summary>
		/// 名称
		/// </summary>
		public string Name { get; set; }

		

		/// <summary>
		/// 描述
		/// </summary>
		public string Description { get; set; }
		/// <summary>
		/// 标签
		/// </summary>
		[Description("tags, max 20 tags")]
		public IList<string> Tags { get; set; }

		/// <summary>
		/// 属性, 扩展Key Pair
		/// </summary>
		[Description("tags, max 20 properties")]
		public IDictionary<string, string> Properties { get; set; }

		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTimeOffset CreatedAt { get; set; }

		/// <summary>
		/// 创建用户
		/// </summary>
		public Guid CreatedBy { get; set; }

		/// <summary>
		/// 创建用户名称
		/// </summary>
		public string CreatedByName { get; set; }

		/// <summary>
		/// 最后修改时间
		/// </summary>
		public DateTimeOffset? ModifiedAt { get; set; }

		/// <summary>
		/// 最后修改用户
		/// </summary>
		public Guid? ModifiedBy { get; set; }

		/// <summary>
		/// 最后修改用户名称
		/// </summary>
		public string ModifiedByName { get; set; }

		#endregion
	}
}
