/*
 * Web API body for publishing a local package file, which ToReq turns into an
 * ImportLocalPackageRequest for a Windows user.
 */
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Service.Abstractions.Service.Dto;

namespace Velrirex.Robot.Service.Abstractions.Controller.Api.Dto
{
    public class WebApiPublishLocalPackageRequest
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Version { get; set; }
        public string FilePath { get; set; }
        public string Description { get; set; }
        public string PublishUser { get; set; }
        public string ReleaseLog { get; set; }
        /// <summary>
        /// Id is not copied into the request. Name, version, description, release log and file path
        /// are copied, and PublishUser is mapped to PublishBy.
        /// </summary>
        public ImportLocalPackageRequest ToReq(string windowsUser)
        {
            return new ImportLocalPackageRequest(windowsUser)
            {
                Name = this.Name,
                Version = this.Version,
                Description = this.Description,
                PublishBy = this.PublishUser,
                ReleaseLog = this.ReleaseLog,
                FilePath = this.FilePath,
            };
        }
    }
}
