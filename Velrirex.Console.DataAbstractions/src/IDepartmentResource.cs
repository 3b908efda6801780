/*
 * A company resource that also records the department it belongs to.
 */
using System;

namespace Velrirex.Console.DataAbstractions
{
	/// <summary>
	/// 部门资源
	/// </summary>
	public interface IDepartmentResource : ICompanyResource
	{
		Guid DepartmentId { get; set; }
	}
}
