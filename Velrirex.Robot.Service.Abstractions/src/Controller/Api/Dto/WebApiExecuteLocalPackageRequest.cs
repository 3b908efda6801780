/*
 * Web API request to run a stored local package, chosen either by version id or by name and
 * version.
 */
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Newtonsoft.Json;
using System;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiExecuteLocalPackageRequest : WebApiBaseExecuteRequest<RunLocalPackageRequest>
    {
        public string PackageId { get; set; }

        public string PackageVersionId { get; set; }


        public string PackageName { get; set; }

        public string PackageVersion { get; set; }

        public override RunLocalPackageRequest ToReq(string windowsUserName)
        {
            var dto = new RunLocalPackageRequest(windowsUserName, null);

            // The id pair wins when both PackageId and PackageVersionId are non-blank, though only
            // PackageVersionId is placed in the request. Otherwise name and version must both be
            // non-blank. For example, PackageId "a" with a blank PackageVersionId, name "p" and
            // version "1.0" takes the name path.
            if (!string.IsNullOrWhiteSpace(PackageId) && !string.IsNullOrWhiteSpace(PackageVersionId))
            {
                dto.IdRequest = new RunLocalPackageRequest.VersionIdRequest { PackageVersionId = this.PackageVersionId, };
            }
            else if (!string.IsNullOrWhiteSpace(PackageName) && !string.IsNullOrWhiteSpace(PackageVersion))
            {
                dto.NameVersion = new RunLocalPackageRequest.NameVersionRequest { PackageName = this.PackageName, PackageVersion = this.PackageVersion };
            }
            else
            {
                // Thrown before HandleRequest runs.
                throw new ArgumentException("package identity invalid");
            }

            HandleRequest(dto);

            return dto;
        }
    }
}
