/*
 * Runs a marketplace package with the shared run options. The package is identified by id, version
 * and name, with an optional DgsPath and the IsNeedLogBack flag; all start unset.
 */
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Worker.Job.Dto
{
    public class RunMarketplacePackageRequest : BaseRunJobRequest
    {
        public RunMarketplacePackageRequest(string windowsUserName, string sid) : base(windowsUserName, sid)
        {
        }

        /// <summary>
        /// 包Id
        /// </summary>
        public string PackageId { get; set; }

        /// <summary>
        /// 包版本
        /// </summary>
        public string PackageVersion { get; set; }

        /// <summary>
        /// 是否需要记录日志
        /// </summary>
        public bool IsNeedLogBack { get; set; }

        public string PackageName { get; set; }
        public string DgsPath { get; set; }
    }
}
