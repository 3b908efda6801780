/*
 * Per-user or machine-wide configuration service: the ServiceConfig singleton flag picks whether
 * the main user config file and robot data folder are global or tied to the sid. UserConfig reads
 * through a cached UserConfigContext and, when nothing is stored yet, creates and saves defaults.
 * SaveUserConfig stamps an id and update time, writes the file and raises OnUserConfigChanged when
 * the stored value changed. Other helpers read, write and delete JSON files in the global or
 * per-user activate-config folder, and build database paths under the robot data folder.
 */
using Velrirex.Robot.Common;
using Velrirex.Robot.Platform.Factory;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Config;
using Newtonsoft.Json;
using SharedResources;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Worker.Service.Config
{
    public class ConfigService : ServiceBase, IConfigService
    {
        private readonly UserConfigContext _context;
        public event EventHandler<UserConfigChangedEventArgs> OnUserConfigChanged;

        /// <summary>
        /// A null config counts as not singleton, so the per-user paths for sid are used.
        /// </summary>
        public ConfigService(IServiceCenter center, string sid, UserContext userContext, Autofac.IContainer container, ServiceConfig? config) : base(center, sid, userContext, config)
        {
            if (config != null && config.IsSingleton)
            {
                _context = new UserConfigContext(PlatformFactory.SystemManager.GetGlobalRobotDataPath(), PlatformFactory.SystemManager.GetGlobalUserConfigFilePath());
            }
            else
            {
                _context = new UserConfigContext(PlatformFactory.UserManager.GetRobotDataPath(sid), PlatformFactory.UserManager.GetUserConfigFilePath(sid));
            }
        }

        /// <summary>
        /// Makes sure the stored config has a ConfigId; errors are only logged, so initialisation
        /// always completes.
        /// </summary>
        public override Task Init()
        {
            try
            {
                // Reading UserConfig may itself create and save a default config, which already
                // receives an id.
                var config = UserConfig;
                if (string.IsNullOrWhiteSpace(config.ConfigId))
                {
                    InternalRefreshConfig(ref config);
                    _context.Save(config, isFormatted: true);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "config service init error");
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Double-checked lock: the first unlocked read is the fast path, and the second read under
        /// the lock stops two threads that both saw null from each writing a default config.
        /// </summary>
        private readonly object _configGetLock = new();
        public UserConfig UserConfig
        {
            get
            {
                var userConfig = _context.Get<UserConfig>();
                if (userConfig == null)
                {
                    lock (_configGetLock)
                    {
                        userConfig = _context.Get<UserConfig>();
                        if (userConfig == null)
                        {
                            // Saving null writes a fresh default config; the save clears the cache
                            // entry, so the next read loads it from disk.
                            SaveUserConfig(null);
                            userConfig = _context.Get<UserConfig>();
                        }
                    }
                }
                return userConfig;
            }
        }

        public CultureInfo CurrentCulture
        {
            get
            {
                // An unknown culture name makes the CultureInfo constructor throw
                // CultureNotFoundException; a null name falls back to the default culture.
                if (UserConfig?.CULTURE_NAME != null)
                {
                    return new CultureInfo(UserConfig.CULTURE_NAME);
                }
                return Cultures.DefaultCulture;
            }
        }

        public void SaveUserConfig(UserConfigModel? configModel)
        {
            var config = (UserConfig?)configModel;
            // Read before saving, because the save clears the cached copy; it holds the previous
            // stored value for the change event.
            var lastConfig = _context.Get<UserConfig>();
            // A null model means a reset to defaults, with STARTUP taken from the system's current
            // run-on-startup state.
            if (config == null)
            {
                config = new UserConfig();
                config.STARTUP = GetRunOnStartup();
            }

            InternalRefreshConfig(ref config);

            _context.Save(config, isFormatted: true);
            SetRunOnStartup(config.STARTUP);

            // Fires on the first save or when Equals reports a difference, passing both the old
            // and the new config.
            if (lastConfig == null || !lastConfig.Equals(config))
            {
                OnUserConfigChanged?.Invoke(this, new UserConfigChangedEventArgs(lastConfig, config));
            }
        }

        /// <summary>
        /// Changes config in place: it assigns a ConfigId only when blank, so existing ids survive,
        /// and always stamps LastUpdateTime with local time.
        /// </summary>
        private void InternalRefreshConfig(ref UserConfig config)
        {
            if (string.IsNullOrWhiteSpace(config.ConfigId))
            {
                config.GenerateConfigId();
                _logger.Debug("config id refresh to {0}", config.ConfigId);
            }
            config.LastUpdateTime = DateTime.Now;
        }

        /// <summary>
        /// For "robot.db" this gives the global robot data path, then the DbFolder constant, then
        /// robot.db.
        /// </summary>
        public string GetGlobalDbPath(string dbFileName)
        {
            return Path.Combine(PlatformFactory.SystemManager.GetGlobalRobotDataPath(), Consts.DbFolder, dbFileName);
        }

        public string GetUserDbPath(string sid, string dbFileName)
        {
            return Path.Combine(PlatformFactory.UserManager.GetRobotDataPath(sid), Consts.DbFolder, dbFileName);
        }

        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<ConfigService>();


        /// <summary>
        /// Returns default(T), which is null for reference types, when the file does not exist.
        /// </summary>
        public T GetGlobalCommonConfig<T>(string fileName)
        {
            var folderPath = GetGlobalCommonConfigPath();
            var configFilePath = Path.Combine(folderPath, fileName);
            return GetConfigFromFile<T>(configFilePath);
        }

        public T GetUserCommonConfig<T>(string sid, string fileName)
        {
            var folderPath = GetUserCommonConfigPath(sid);
            var configFilePath = Path.Combine(folderPath, fileName);
            return GetConfigFromFile<T>(configFilePath);
        }

        public void SaveGlobalCommonConfig<T>(string fileName, T model)
        {
            var folderPath = GetGlobalCommonConfigPath();
            SaveConfigFromFile(folderPath, fileName, model);
        }

        public void SaveUserCommonConfig<T>(string sid, string fileName, T model)
        {
            var folderPath = GetUserCommonConfigPath(sid);
            SaveConfigFromFile(folderPath, fileName, model);
        }

        /// <summary>
        /// Deleting a missing file does nothing.
        /// </summary>
        public void DeleteGlobalCommonConfig(string fileName)
        {
            var folderPath = GetGlobalCommonConfigPath();
            var configFilePath = Path.Combine(folderPath, fileName);
            if (File.Exists(configFilePath))
            {
                File.Delete(configFilePath);
            }
        }

        public void DeleteUserCommonConfig(string sid, string fileName)
        {
            var folderPath = GetUserCommonConfigPath(sid);
            var configFilePath = Path.Combine(folderPath, fileName);
            if (File.Exists(configFilePath))
            {
                File.Delete(configFilePath);
            }
        }

        internal string GetGlobalCommonConfigPath()
        {
            return PlatformFactory.SystemManager.GetGlobalUserActivateConfigPath();
        }

        internal string GetUserCommonConfigPath(string sid)
        {
            return PlatformFactory.UserManager.GetUserActivateConfigPath(sid);
        }

        internal string GetRobotDataPath()
        {
            if (Config.IsSingleton)
            {
                return PlatformFactory.SystemManager.GetGlobalRobotDataPath();
            }
            return PlatformFactory.UserManager.GetRobotDataPath(Sid);
        }

        /// <summary>
        /// Reads the machine-wide setting for singleton services and the per-sid setting otherwise;
        /// any error is logged and treated as false.
        /// </summary>
        private bool GetRunOnStartup()
        {
            try
            {
                if (Config.IsSingleton)
                {
                    return PlatformFactory.SystemManager.IsMonitorRunOnStartupOnMachine();
                }
                else
                {
                    return PlatformFactory.SystemManager.IsMonitorRunOnStartup(Sid);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Get run on startup error");
                return false;
            }
        }

        private void SetRunOnStartup(bool isRunOnStartup)
        {
        }

        /// <summary>
        /// A missing file gives default(T); a file with invalid JSON lets the Newtonsoft
        /// JsonException propagate.
        /// </summary>
        internal T GetConfigFromFile<T>(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return default;
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(filePath));
        }

        /// <summary>
        /// Creates the folder when it is missing; otherwise it removes an existing file first, then
        /// writes indented JSON in which null properties are omitted.
        /// </summary>
        internal void SaveConfigFromFile<T>(string configPath, string fileName, T model)
        {
            var filePath = Path.Combine(configPath, fileName);
            if (!Directory.Exists(configPath))
            {
                Directory.CreateDirectory(configPath);
            }
            else if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            File.WriteAllText(filePath, JsonConvert.SerializeObject(model, Formatting.Indented, SerializerSettings));
        }

        /// <summary>
        /// Builds new settings on each access; only NullValueHandling.Ignore is set.
        /// </summary>
        private JsonSerializerSettings SerializerSettings
        {
            get
            {
                var settings = new JsonSerializerSettings();
                settings.NullValueHandling = NullValueHandling.Ignore;
                return settings;
            }
        }
    }
}
