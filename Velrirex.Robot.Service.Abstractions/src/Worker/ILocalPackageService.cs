/*
 * Stores and retrieves local packages by id or by name and version. The two Import overloads take
 * either bytes or a file path plus metadata and return a string. Lookups and counts filter by
 * search pattern or package name. The SaveToFile methods asynchronously write a package under a
 * path and return a string. It extends IAsyncStartService.
 */
using System;
using System.Collections.Generic;
using Velrirex.Robot.Service.Abstractions.Entity;
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Abstractions.Worker
{
    public interface ILocalPackageService : IAsyncStartService
    {
        Guid PackagesKey { get; }
        List<LocalPackage> GetPackages(string searchPattern);
        string GetPackageMaxVersion(string packageName);
        string Import(string name, string version, byte[] file, string desc, string publishUser, string releaseLog);
        string Import(string name, string version, string filePath, string desc, string publishUser, string releaseLog);
        /// <summary>
        /// isForce defaults to false, so only an explicit true selects the forced path.
        /// </summary>
        void DeletePackageVersion(string versionId, bool isForce = false);
        LocalPackage GetById(string id);
        LocalPackage GetByNameAndVersion(string name, string version);
        Task<string> SaveToFileById(string id, string path, string fileNameWithoutExtension);
        Task<string> SaveToFileByNameAndVersion(string name, string version, string path, string fileNameWithoutExtension);
        /// <summary>
        /// With the defaults, pageIndex 1 and pageSize int.MaxValue, a call that passes only the
        /// package name asks for every version on one page.
        /// </summary>
        List<LocalPackage> GetVersions(string packageName, int pageIndex = 1, int pageSize = int.MaxValue);
        bool Exists(string id);
        int GetPackageCount(string searchPattern);
        int GetPackageVersionCount(string packageName);
    }
}
