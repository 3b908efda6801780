/*
 * Stores imported packages in SQLite, one row per package version with its bytes in a linked file
 * row, in a global database for a singleton service and in the user's own otherwise. Init applies
 * the migrations and must run before the other calls, and each call then opens and disposes its
 * own context. Listing groups rows by name and ranks versions as System.Version values. Import
 * refuses a name and version that already exists with different content, and both Import and
 * DeletePackageVersion replace PackagesKey after saving, so a caller holding the old key can tell
 * the list changed. SaveToFile writes a stored package back to disk.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Workflow.Package;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Worker.Service.LocalPackages
{
    /// <summary>
    /// Keeps the packages imported on this machine in the SQLite database "lp" under the user's data
    /// folder (the machine's for a singleton service), one row per package version with its file
    /// beside it. PackagesKey changes whenever a version is added or deleted.
    /// </summary>
    public class LocalPackageService : ServiceBase, ILocalPackageService
    {
        /// <summary>
        /// Fixed at construction; every context uses it.
        /// </summary>
        private readonly string _connectionString;

        public LocalPackageService(IServiceCenter center, string sid, UserContext userContext, Autofac.IContainer container, ServiceConfig config) : base(center, sid, userContext, config)
        {
            var dbPath = Config.IsSingleton
                ? center.ConfigService.GetGlobalDbPath(Consts.Database.LocalPackageDbFileName)
                : center.ConfigService.GetUserDbPath(sid, Consts.Database.LocalPackageDbFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            _connectionString = $"Data Source={dbPath}";
        }

        /// <summary>
        /// A new value for every instance; Import and DeletePackageVersion replace it after a
        /// successful save.
        /// </summary>
        public Guid PackagesKey { get; private set; } = Guid.NewGuid();

        private LocalPackageContext CreateContext() => new LocalPackageContext(_connectionString);

        /// <summary>
        /// Migrate creates the database and applies any pending migrations, starting with init.
        /// </summary>
        public override Task Init()
        {
            using (var context = CreateContext())
            {
                context.Database.Migrate();
            }
            return Task.CompletedTask;
        }

        public Task Start() => Task.CompletedTask;

        /// <summary>
        /// One row per package whose name contains searchPattern (all packages for an empty
        /// searchPattern): its highest version.
        /// </summary>
        public List<LocalPackage> GetPackages(string searchPattern)
        {
            using (var context = CreateContext())
            {
                // The rows are loaded first because ToVersion runs in memory; ranking then
                // compares numbers, so 1.10 beats 1.9, where a text comparison would pick 1.9.
                return Search(context, searchPattern).ToList()
                    .GroupBy(p => p.Name)
                    .Select(p => p.OrderByDescending(q => ToVersion(q.Version)).First())
                    .ToList();
            }
        }

        public int GetPackageCount(string searchPattern)
        {
            using (var context = CreateContext())
            {
                // Counts distinct names, matching the one row per name that GetPackages returns.
                return Search(context, searchPattern).Select(p => p.Name).Distinct().Count();
            }
        }

        /// <summary>
        /// A null or empty pattern matches every package; otherwise the name must contain it.
        /// </summary>
        private static IQueryable<LocalPackage> Search(LocalPackageContext context, string searchPattern) =>
            context.LocalPackages.Where(p => string.IsNullOrEmpty(searchPattern) || p.Name.Contains(searchPattern));

        /// <summary>
        /// Versions are compared as version numbers; one that is not a number counts as 0.0.
        /// </summary>
        private static Version ToVersion(string version) => Version.TryParse(version, out var v) ? v : new Version();

        public string GetPackageMaxVersion(string packageName)
        {
            using (var context = CreateContext())
            {
                // Null when the name has no versions; a version that does not parse ranks as 0.0.
                return context.LocalPackages.Where(p => p.Name == packageName).Select(p => p.Version).ToList()
                    .OrderByDescending(ToVersion).FirstOrDefault();
            }
        }

        /// <summary>
        /// The newest upload first.
        /// </summary>
        public List<LocalPackage> GetVersions(string packageName, int pageIndex = 1, int pageSize = int.MaxValue)
        {
            using (var context = CreateContext())
            {
                // Pages are counted from 1: pageIndex 3 with pageSize 10 skips 20 rows and returns
                // the next 10.
                return context.LocalPackages.Where(p => p.Name == packageName)
                    .OrderByDescending(p => p.UploadTime)
                    .Skip((pageIndex - 1) * pageSize).Take(pageSize)
                    .ToList();
            }
        }

        public int GetPackageVersionCount(string packageName)
        {
            using (var context = CreateContext())
            {
                return context.LocalPackages.Count(p => p.Name == packageName);
            }
        }

        public string Import(string name, string version, byte[] file, string desc, string publishUser, string releaseLog)
        {
            using (var package = ZipPackageModel.Load(file))
            {
                // The loaded model is disposed once the import returns or throws.
                return Import(package, file, name, version, desc, publishUser, releaseLog);
            }
        }

        public string Import(string name, string version, string filePath, string desc, string publishUser, string releaseLog)
        {
            using (var package = ZipPackageModel.Load(filePath))
            {
                // The file is read in full to be stored, besides being loaded as a package.
                return Import(package, File.ReadAllBytes(filePath), name, version, desc, publishUser, releaseLog);
            }
        }

        /// <summary>
        /// A version that already exists with the same file (by MD5) answers its id again; with
        /// another file it is refused.
        /// </summary>
        private string Import(ZipPackageModel package, byte[] file, string name, string version, string desc, string publishUser, string releaseLog)
        {
            using (var context = CreateContext())
            {
                // FileInfo is loaded so that the existing version's bytes can be compared.
                var existing = context.LocalPackages.Include(p => p.FileInfo).FirstOrDefault(p => p.Name == name && p.Version == version);
                if (existing != null)
                {
                    // Without a file row, the bytes come from the File column.
                    using (var existingPackage = ZipPackageModel.Load(existing.FileInfo?.FileData ?? existing.File))
                    {
                        if (existingPackage.Equals(package))
                        {
                            // The same content under the same name and version answers the stored
                            // id without writing, so repeating an import adds nothing.
                            return existing.Id;
                        }
                    }
                    // The same name and version with other content is refused rather than
                    // overwritten.
                    throw new InvalidOperationException($"package {name} version {version} already exists");
                }

                // UploadTime is local time and orders GetVersions; the run arguments, admin flag
                // and type are read from the package itself.
                var localPackage = new LocalPackage
                {
                    Name = name,
                    Version = version,
                    Description = desc,
                    PublishUser = publishUser,
                    ReleaseLog = releaseLog,
                    UploadTime = DateTime.Now,
                    Parameters = package.ArgumentString,
                    IsRunAsAdminV2 = package.IsRunAsAdmin,
                    Type = package.Type
                };
                // The file row is added with the package and saved in the same SaveChanges;
                // FileSize is the package's Size.
                localPackage.FileInfo = new LocalPackageFile { LocalPackageId = localPackage.Id, FileSize = package.Size, FileData = file };
                context.LocalPackages.Add(localPackage);
                context.SaveChanges();
                // Replaced only after the save succeeds, so a failed import leaves the key
                // unchanged.
                PackagesKey = Guid.NewGuid();
                return localPackage.Id;
            }
        }

        /// <summary>
        /// A version that a task scheduler runs is deleted only when forced.
        /// </summary>
        public void DeletePackageVersion(string versionId, bool isForce = false)
        {
            // Without a scheduler service the usage check is skipped, and isForce skips it too.
            if (!isForce && ServiceCenter.SchedulerService?.QueryByPackageVersionId(versionId)?.Any() == true)
            {
                throw new InvalidOperationException($"package version {versionId} is used by a task scheduler");
            }
            using (var context = CreateContext())
            {
                // FileInfo is loaded so that the file row is removed along with the package.
                var package = context.LocalPackages.Include(p => p.FileInfo).FirstOrDefault(p => p.Id == versionId);
                // An unknown id does nothing and leaves PackagesKey as it is.
                if (package != null)
                {
                    context.LocalPackages.Remove(package);
                    context.SaveChanges();
                    PackagesKey = Guid.NewGuid();
                }
            }
        }

        public LocalPackage GetById(string id)
        {
            using (var context = CreateContext())
            {
                // FileInfo is not loaded, so the returned package carries no file row.
                return context.LocalPackages.FirstOrDefault(p => p.Id == id);
            }
        }

        public LocalPackage GetByNameAndVersion(string name, string version)
        {
            using (var context = CreateContext())
            {
                return context.LocalPackages.FirstOrDefault(p => p.Name == name && p.Version == version);
            }
        }

        public bool Exists(string id)
        {
            using (var context = CreateContext())
            {
                return context.LocalPackages.Any(p => p.Id == id);
            }
        }

        public Task<string> SaveToFileById(string id, string path, string fileNameWithoutExtension) =>
            SaveToFile(p => p.Id == id, path, fileNameWithoutExtension);

        public Task<string> SaveToFileByNameAndVersion(string name, string version, string path, string fileNameWithoutExtension) =>
            SaveToFile(p => p.Name == name && p.Version == version, path, fileNameWithoutExtension);

        /// <summary>
        /// Writes the package's file into path, named with the extension of its type (.dgs, or .zip
        /// for a Clicknium package), and answers the file's full name.
        /// </summary>
        private async Task<string> SaveToFile(System.Linq.Expressions.Expression<Func<LocalPackage, bool>> predicate, string path, string fileNameWithoutExtension)
        {
            using (var context = CreateContext())
            {
                // No match throws ArgumentException rather than returning null.
                var package = await context.LocalPackages.Include(p => p.FileInfo).FirstOrDefaultAsync(predicate)
                    ?? throw new ArgumentException("package not found");
                // For example, fileNameWithoutExtension "pkg" gives pkg.zip under path when Type
                // is PackageType.Clicknium, and pkg.dgs otherwise.
                var fileName = Path.Combine(path, fileNameWithoutExtension + (package.Type == PackageType.Clicknium ? ".zip" : ".dgs"));
                // The folder is created if missing, and an existing file of that name is
                // overwritten.
                Directory.CreateDirectory(path);
                await File.WriteAllBytesAsync(fileName, package.FileInfo?.FileData ?? package.File);
                return fileName;
            }
        }
    }
}
