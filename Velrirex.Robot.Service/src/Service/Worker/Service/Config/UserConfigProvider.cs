/*
 * File-backed config provider: named configs live as files under the config folder, and a blank
 * name maps to the default user config file path.
 */
using System.IO;
using Velrirex.Robot.Config;
using Velrirex.Robot.Cache;
using Velrirex.Robot.Common;

namespace Velrirex.Robot.Service.Worker.Service.Config
{
    internal class UserConfigProvider : IConfigProvider
    {
        private readonly string _configPath;
        private readonly string _configFileName;

        public UserConfigProvider(string configPath, string userConfigFileName)
        {
            _configPath = configPath;
            _configFileName  = userConfigFileName;
            // The folder is created up front so later writes under it do not fail on a missing
            // directory.
            if (_configPath != null && !Directory.Exists(_configPath))
            {
                Directory.CreateDirectory(_configPath);
            }
        }

        /// <summary>
        /// Index "a.json" is returned as is; null or "" yields only the file-name part of the
        /// default path, e.g. "user.json" from "data/user.json".
        /// </summary>
        public string CreateIndex<T>(string index) where T : class, new()
        {
            if (!string.IsNullOrEmpty(index))
            {
                return index;
            }
            return Path.GetFileName(_configFileName);
        }

        public string GetByIndex<T>(string index = null) where T : class, new()
        {
            return GetFilePath(index);
        }

        public string GetConfig(string name)
        {
            var path = GetFilePath(name);
            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }
            return null;
        }

        public void SaveConfig(string name, string content)
        {
            var path = GetFilePath(name);
            File.WriteAllText(path, content);
        }

        /// <summary>
        /// Blank or whitespace names return the default file path as given, not combined with the
        /// folder, so a whitespace index kept by CreateIndex still lands here.
        /// </summary>
        private string GetFilePath(string fileName)
        {
            if (!string.IsNullOrWhiteSpace(fileName))
            {
                return Path.Combine(_configPath, fileName);
            }
            return _configFileName;
        }
    }
}
