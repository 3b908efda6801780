/*
 * Reads project settings from the settings JSON in a package archive or a project folder, and
 * answers lookups in its General group, such as whether the project must run as administrator.
 */
using Velrirex.Project.Models;
using Velrirex.Robot.Workflow.Package;
using System;
using System.IO;
using System.Linq;

namespace Velrirex.Robot.Workflow.Project
{
    public class ProjectSettingModel
    {
        private readonly ProjectSettingDefinition _projectSetting;

        internal ProjectSettingModel()
        {

        }

        /// <summary>
        /// Uses bool.TryParse, so true or false in any casing parse, while text such as 1 or yes
        /// gives null, as does a missing key.
        /// </summary>
        public bool? GetRunAsAdmin()
        {
            var settingText = this.GetCommonSetting("RunAsAdmin");
            if (settingText == null) return null;
            if (bool.TryParse(settingText, out var v)) return v;
            return null;
        }

        /// <summary>
        /// Takes the first settings group whose location is General and returns the value of the
        /// property whose key matches exactly; a missing group, property list or key gives null.
        /// </summary>
        public string GetCommonSetting(string key)
        {
            var generalSetting = this._projectSetting?.Settings?.FirstOrDefault(p => p.SettingLocation == "General");
            if (generalSetting == null) return null;

            var setting = generalSetting.Properties?.Find(p => p.Key == key);
            if (setting == null) return null;
            return setting.Value;
        }

        public ProjectSettingModel(ZipPackageModel model)
        {
            // Zip entry names use forward slashes, so backslashes in the relative path are
            // converted before the exact-name lookup.
            var settingJsonFile = ProjectSettingConst.SettingJsonFileRelativePath.Replace("\\", "/");
            var settingJson = model.GetFileContentText(settingJsonFile);
            if (!string.IsNullOrWhiteSpace(settingJson))
            {
                _projectSetting = ProjectSettingDefinition.CreateFromJson(settingJson);
            }
        }

        /// <summary>
        /// Joins the same relative path onto the project folder; the settings stay null when the
        /// file is absent.
        /// </summary>
        public ProjectSettingModel(string projectPath)
        {
            var fileName = System.IO.Path.Combine(projectPath, ProjectSettingConst.SettingJsonFileRelativePath);
            if (File.Exists(fileName))
            {
                var json = File.ReadAllText(fileName);
                _projectSetting = ProjectSettingDefinition.CreateFromJson(json);
            }
        }
    }
}
