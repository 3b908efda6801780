/*
 * Builds the global-configuration sync payload by extending the console's update request with a
 * modification time, the modifier and a config id. FromConfig copies the settings from a stored
 * RobotConfig, so the DTO mirrors the entity field by field.
 */
using Velrirex.Console.ClusterServices.RobotService.Entity;

namespace Velrirex.Console.ClusterServices.RobotService.DTO.Request
{
    /// <summary>
    /// 会员端更新全局配置请求
    /// </summary>
    public class SyncConfigurationRequestDTO: UpdateConfigurationRequestDTO
    {
        public DateTimeOffset LastModifiedAtUTC { get; set; }

        /// <summary>
        /// 最后操作人
        /// </summary>
        public Guid? LastModifiedBy { get; set; }

        /// <summary>
        /// 操作人姓名
        /// </summary>
        public string LastModifiedByName { get; set; }

        /// <summary>
        /// 全局配置id
        /// </summary>
        public string ConfigId { get; set; }


        /// <summary>
        /// Copies each setting from the entity into the nullable properties inherited from
        /// UpdateConfigurationRequestDTO, and LastModifiedAt becomes LastModifiedAtUTC.
        /// LastModifiedBy and LastModifiedByName are not copied, so they stay null.
        /// </summary>
        public static SyncConfigurationRequestDTO FromConfig(RobotConfig config)
        {
            // A null config gives a null DTO rather than an exception, so callers must check the
            // result.
            if (config == null)
            {
                return null;
            }
            return new SyncConfigurationRequestDTO
            {
                EnableLogCleaning = config.EnableLogCleaning,
                EnableProgressNotice = config.EnableProgressNotice,
                EnableVideoCleaningByDays = config.EnableVideoCleaningByDays,
                EnableVideoCleaningBySize = config.EnableVideoCleaningBySize,
                LastModifiedAtUTC = config.LastModifiedAt,
                LogRetainDays = config.LogRetainDays,
                MinimizeWhenExecuting = config.MinimizeWhenExecuting,
                EnableErrorLogScreenshot = config.EnableErrorLogScreenshot,
                EnablePipShareClipboard = config.EnablePipShareClipboard,
                PrimaryScreenResolution = config.PrimaryScreenResolution,
                RdpSessionHold = config.RdpSessionHold,
                RunOnStartup = config.RunOnStartup,
                UnlockPassword = config.UnlockPassword,
                UnlockScreenWhenExecuting = config.UnlockScreenWhenExecuting,
                UnlockUserName = config.UnlockUserName,
                VideoRetainDays = config.VideoRetainDays,
                VideoRetainSize = config.VideoRetainSize,
                ConfigId = config.ConfigId
            };
        }
    }
}
