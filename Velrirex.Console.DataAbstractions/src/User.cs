using System;

namespace Velrirex.Console.DataAbstractions
{
	/// <summary>
	/// A tenant user; UserId is a separate numeric id from the Guid Id.
	/// </summary>
	public class User : Entity<Guid>, IMultiTenant
	{
		/// <summary>
		/// 用户Id
		/// </summary>
		public long UserId { get; set; }

		/// <summary>
		/// 租户Id
		/// </summary>
		public Guid TenantId { get; set; }

		/// <summary>
		/// 姓名
		/// </summary>
		public string FullName { get; set; }

		/// <summary>
		/// 电邮
		/// </summary>
		public string Email { get; set; }

		/// <summary>
		/// 国家时区Id
		/// </summary>
		public string TimeZoneId { get; set; }

		/// <summary>
		/// 手机号
		/// </summary>
		public string PhoneNumber { get; set; }

		/// <summary>
		/// 创建时间
		/// </summary>
		public DateTimeOffset? CreatedAt { get; set; }

		/// <summary>
		/// 最后修改时间
		/// </summary>
		public DateTimeOffset? LastModifiedAt { get; set; }

		/// <summary>
		/// 创建用户
		/// </summary>
		public Guid CreatedBy { get; set; }

		/// <summary>
		/// 创建用户名称
		/// </summary>
		public string CreatedByName { get; set; }

		/// <summary>
		/// 最后修改用户
		/// </summary>
		public Guid? ModifiedBy { get; set; }

		/// <summary>
		/// 最后修改用户名称
		/// </summary>
		public string ModifiedByName { get; set; }
	}
}
