/*
 * A resource that sits in a hierarchy and belongs to a company.
 */
using System;

namespace Velrirex.Console.DataAbstractions
{
	public interface ICompanyResource : IResource, IHierarchical
	{
		Guid CompanyId { get; set; }
	}
}
