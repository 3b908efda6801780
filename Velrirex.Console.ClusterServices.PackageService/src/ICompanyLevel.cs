/*
 * Marks an entity as belonging to one company through its CompanyId.
 */
using System;

namespace Velrirex.Console.ClusterServices.PackageService
{
    /// <summary>
    /// 公司/企业级别
    /// </summary>
    public interface ICompanyLevel
    {
        Guid CompanyId { get; set; }
    }
}
