using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Velrirex.Console.DataAbstractions
{
	/// <summary>
	/// Id is written as "id" in JSON; ETag is left out of JSON and is kept for concurrency checks.
	/// </summary>
	public class Entity<TIdentity> where TIdentity : IComparable<TIdentity>, IEquatable<TIdentity>
	{
		/// <summary>
		/// 主键，在各种资源db中自动生成，不需要用户输入。使用场景不提供API获取列表功能。
		/// </summary>
		[JsonProperty("id")]
		public TIdentity Id { get; set; }

		/// <summary>
		/// 用于实体
		/// </summary>
		[JsonIgnore]
		public string ETag { get; set; }
	}

	/// <summary>
	/// Guid-keyed base with the naming, tagging and audit fields shared by resources.
	/// </summary>
	public abstract class EntityBase : Entity<Guid>
	{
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
