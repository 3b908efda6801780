/*
 * Marks an entity as belonging to one department through its DepartmentId.
 */
using System;

namespace Velrirex.Console.ClusterServices.PackageService
{
    /// <summary>
    /// 部门级别
    /// </summary>
    public interface IDepartmentLevel
    {
        Guid DepartmentId { get; set; }
    }
}
