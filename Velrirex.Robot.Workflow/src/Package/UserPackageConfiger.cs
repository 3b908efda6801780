/*
 * Prepares the package loader for one user by pointing a LoaderInitService at the robot template
 * JSON stored under that user's profile folder.
 */
using System;
using System.IO;
using BraleVex.Nuget.Config;
using Velrirex.PackageLoader;
using Velrirex.PackageLoader.Services;
using BraleVex.DataAccess;
using Velrirex.Robot.Workflow.Package;
using Velrirex.Project.Converter;
using BraleVex.DataAccess.Utility;
using Velrirex.Project.Models;
using Velrirex.Workflow.Utility;
using BraleVex.CommonLib.Services.NugetDownloader;
using Velrirex.MigrationTool;
using Velrirex.Workflow.Constants;
using BraleVex.CommonLib.Constants;
using Velrirex.PackageLoader.Config;
using BraleVex.CommonLib.Services.NugetDownloader.Nuget;
using System.Threading.Tasks;
using BraleVex.CommonLib.Services.Projects;
using Ionic.Zip;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Workflow.Extensions;
using System.Net.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SharedResources;

namespace Velrirex.Robot.Workflow.Package
{
    public class UserPackageConfiger
    {
        private readonly string _userProfilePath;

        /// <summary>
        /// Path relative to a profile root. Path.Combine discards earlier segments when a later one
        /// is rooted, so the template constant must stay relative for the result to land under
        /// AppData\Local\Velrirex\Data.
        /// </summary>
        private static string RobotTempJsonPath => Path.Combine("AppData\\Local\\Velrirex\\Data", BraleVex.CommonLib.Constants.CommonConstants.RaletiveVelrirexRobotTemplateJsonPath);
        public UserPackageConfiger(string userProfilePath)
        {
            _userProfilePath = userProfilePath;
        }

        public async Task Init()
        {
            var initService = new LoaderInitService(Path.Combine(_userProfilePath, RobotTempJsonPath), _userProfilePath);
            await initService.Init();
        }
    }
}
