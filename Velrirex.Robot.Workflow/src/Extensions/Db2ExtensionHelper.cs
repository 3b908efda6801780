/*
 * Resolves which database provider package to download, where to download it from and its expected
 * MD5 checksum. GetDbe2Config starts from built-in values and asks
 * TryGetBuildInDatabaseActivityVersion for the database activity package version listed in the
 * robot template. It then finds that package's lib folder under the NuGet global packages folder
 * and uses TryGetNugetVersion to pick a target-framework subfolder. Finally it replaces the
 * built-in values with those from the Db2Config.json found there. Any step that finds nothing, or
 * that throws, leaves the built-in values in place.
 */
using BraleVex.CommonLib.Constants;
using BraleVex.Nuget.Config;
using Velrirex.Project.Converter;
using Velrirex.Project.Models;
using SharedResources;
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Velrirex.Robot.Workflow.Extensions
{
    public sealed class Db2ExtensionHelper
    {
        private static readonly VelrirexLogger Logger = VelrirexLogger.GetLogger<Db2ExtensionHelper>();
        private const string DataBaseActivityPackageId = "BraleVex.DataBase.Activity";

        /// <summary>
        /// The three outputs are assigned before the try block, so callers always receive a value
        /// even when the lookup throws; the exception is only logged.
        /// </summary>
        public static void GetDbe2Config(string buildInSourceFolder, out string packageId, out string packageDownloadUrl, out string packageMd5)
        {
            packageId = "ibm.data.db.provider.11.1.4040.4.nupkg";
            packageDownloadUrl = "https://api.nuget.org/v3-flatcontainer/ibm.data.db.provider/11.1.4040.4/ibm.data.db.provider.11.1.4040.4.nupkg";
            packageMd5 = "1c4ecbded06cca22bae0ccb872fca47b";

            try
            {
                if (!TryGetBuildInDatabaseActivityVersion(out var version))
                {
                    return;
                }
                var globalPackageFolder = new NugetConfig(CommonConstants.CodeMarketConfigFilePath).GetGlobalPackagesFolder();
                // Example: global folder G and version 3.1.0 give
                // G\BraleVex.DataBase.Activity\3.1.0\lib.
                var nugetLibFolderPath = Path.Combine(globalPackageFolder, DataBaseActivityPackageId, version, "lib");
                // When the lib folder has no net* subfolder, the path falls back to net462. A
                // missing lib folder makes Directory.GetDirectories throw, which the catch below
                // logs while keeping the defaults.
                if (!TryGetNugetVersion(nugetLibFolderPath, out var nugetVersion))
                {
                    nugetVersion = "net462";
                }
                var db2ConfigFilePath = Path.Combine(nugetLibFolderPath, nugetVersion, "Config", "Db2Config.json");
                if (!File.Exists(db2ConfigFilePath))
                {
                    return;
                }
                // Only a JSON object is used; any other JSON shape makes the cast yield null and
                // leaves the defaults. When the object lacks one of the keys, the matching output
                // becomes null rather than keeping its default.
                var jsonObject = JsonConvert.DeserializeObject(File.ReadAllText(db2ConfigFilePath)) as JObject;
                if (jsonObject != null)
                {
                    packageMd5 = jsonObject["FileMd5"]?.ToString().Trim();
                    packageDownloadUrl = jsonObject["PackageUrl"]?.ToString().Trim();
                    packageId = jsonObject["PackageId"]?.ToString().Trim();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "GetDbe2Config Error");
            }
        }

        /// <summary>
        /// Reads the robot template's project definition and finds the dependency whose Id matches
        /// the database activity package, ignoring case. Returns false with an empty version when
        /// no such dependency exists or reading fails.
        /// </summary>
        private static bool TryGetBuildInDatabaseActivityVersion(out string version)
        {
            version = "";
            try
            {
                var result = new ProjectDefinitionConverter(CommonConstants.VelrirexRobotTemplateJson).ProjectDefinition.ProjectDependencyItems?
                    .FirstOrDefault(p => p.Id.Equals(DataBaseActivityPackageId, StringComparison.OrdinalIgnoreCase));

                if (result != null)
                {
                    version = result.Version;
                    Logger.Debug("GetBuildInDatabaseActivityVersion:" + version);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "TryGetBuildInDatabaseActivityVersion Error");
            }

            return false;
        }

        /// <summary>
        /// 获取当前文件夹下的目标框架版本
        /// </summary>
        /// <param name="nugetLibFolder">形如 ****\Nuget\Global\bralevex.database.activity\3.1.0\lib</param>
        /// <param name="version"></param>
        /// <returns></returns>
        private static bool TryGetNugetVersion(string nugetLibFolder, out string version)
        {
            version = null;
            // Only direct subfolders whose names start with net count. The first name returned is
            // used, so with both net462 and net48 present the choice follows the order
            // Directory.GetDirectories yields.
            var nugetLibFolders = Directory.GetDirectories(nugetLibFolder, "net*", SearchOption.TopDirectoryOnly);
            if (nugetLibFolders != null && nugetLibFolders.Any())
            {
                version = nugetLibFolders.Select(p => new DirectoryInfo(p).Name).FirstOrDefault();
            }
            // Succeeds only when a non-empty folder name was found.
            return !string.IsNullOrEmpty(version);
        }
    }
}
