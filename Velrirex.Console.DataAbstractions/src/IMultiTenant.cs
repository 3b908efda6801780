/*
 * Marks a type that carries the Guid of its tenant.
 */
using System;

namespace Velrirex.Console.DataAbstractions
{
	public interface IMultiTenant
	{
		Guid TenantId { get; set; }
	}
}
