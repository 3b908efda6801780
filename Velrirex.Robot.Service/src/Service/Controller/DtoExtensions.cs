/*
 * Converts between the robot service's internal configuration and scheduled-task models and the
 * data-contract DTOs the controller exchanges, and adds a helper that marks a response as failed
 * using a typed error code. Each mapper returns null for null input. Otherwise it builds a new
 * target object by copying properties one to one, casting enums by numeric value, and creating
 * nested trigger and option objects only when the source part is non-null. The pairs are not exact
 * inverses: some fields are filled in one direction only, so a round trip does not restore every
 * value.
 */
using System.Linq;

using BraleVex.DataContract.Robot;

using Velrirex.Robot.Common.Models;
using Velrirex.Robot.Service.Base;

namespace Velrirex.Robot.Service.Controller
{
    /// <summary>
    /// The two ToDto overloads and the two ToModel overloads are chosen by the static type of the
    /// receiver. A null held in a variable of the right type still resolves to the matching mapper
    /// and comes back as null.
    /// </summary>
    internal static class DtoExtensions
    {
        /// <summary>
        /// Because of the null-conditional call, a null response does nothing instead of throwing.
        /// Otherwise the enum is cast to its int value and passed to the BaseResponse Failed
        /// overload that takes an int, so the error code reaches the response as that number.
        /// </summary>
        public static void Failed(this BaseResponse response, BraleVex.CommonLib.ErrorCodes errorCode) => response?.Failed((int)errorCode);

        /// <summary>
        /// 转换为 Dto
        /// </summary>
        public static RobotConfigurationDto ToDto(this Common.UserConfig config)
        {
            // A null config gives a null DTO, so callers can map an optional config without
            // checking first.
            if (config is null) return null;
            // EnterpriseConsoleVersion is the only field not copied from the config: it is read
            // from the static ConsoleVersionHelper, so it holds the process-wide value, not a
            // per-user setting. The console session user name and password are never set here, so
            // they stay at their defaults in the returned DTO.
            return new RobotConfigurationDto
            {
                CultureName = config.CULTURE_NAME,
                IsRunOnStartup = config.STARTUP,

                EnableLogStorageByDay = config.EnableLogStorageByDay,
                EnableVideoStorageByDay = config.EnableVideoStorageByDay,
                EnableVideoStorageBySize = config.EnableVideoStorageBySize,
                LogStorageMaxDay = config.LogStorageMaxDay,
                VideoStorageMaxDay = config.VideoStorageMaxDay,
                VideoStorageMaxG = config.VideoStorageMaxG,

                MinimizeWhenExecuting = config.MinimizeWhenExecuting,
                EnablePipShareClipboard = config.EnablePipShareClipboard,
                EnableErrorLogScreenshot = config.EnableErrorLogScreenshot,
                EnableProgressNotice = config.EnableProgressNotice,
                
                EnterpriseConsoleVersion = Common.ConsoleVersionHelper.EnterpriseVersion,

                RdpSessionHold = config.RdpSessionHold,
                PrimaryScreenResolution = config.PrimaryScreenResolution,
                ConsoleSessionHold = config.ConsoleSessionHold
            };
        }

        /// <summary>
        /// 转换为 UserConfigModel, the reverse of ToDto; the console session user becomes the unlock
        /// user.
        /// </summary>
        public static Abstractions.Model.UserConfigModel ToModel(this RobotConfigurationDto dto)
        {
            if (dto is null) return null;
            // Reads back the same settings ToDto writes, but targets UserConfigModel, not
            // UserConfig. EnterpriseConsoleVersion is not carried over. The console session
            // credentials are stored in the unlock user name and password fields.
            return new Abstractions.Model.UserConfigModel
            {
                CULTURE_NAME = dto.CultureName,
                STARTUP = dto.IsRunOnStartup,

                EnableLogStorageByDay = dto.EnableLogStorageByDay,
                EnableVideoStorageByDay = dto.EnableVideoStorageByDay,
                EnableVideoStorageBySize = dto.EnableVideoStorageBySize,
                LogStorageMaxDay = dto.LogStorageMaxDay,
                VideoStorageMaxDay = dto.VideoStorageMaxDay,
                VideoStorageMaxG = dto.VideoStorageMaxG,

                MinimizeWhenExecuting = dto.MinimizeWhenExecuting,
                EnablePipShareClipboard = dto.EnablePipShareClipboard,
                EnableErrorLogScreenshot = dto.EnableErrorLogScreenshot,
                EnableProgressNotice = dto.EnableProgressNotice,

                RdpSessionHold = dto.RdpSessionHold,
                PrimaryScreenResolution = dto.PrimaryScreenResolution,
                ConsoleSessionHold = dto.ConsoleSessionHold,
                UnlockUserName = dto.ConsoleSessionUserName,
                UnlockPassword = dto.ConsoleSessionUserPassword
            };
        }

        /// <summary>
        /// 转换为 TaskSchedulerDto
        /// </summary>
        public static TaskSchedulerDto ToDto(this Service.Abstractions.Entity.TaskScheduler taskScheduler)
        {
            // A null entity gives a null DTO, not an empty one.
            if (taskScheduler is null) return null;
            // PackageSource, TriggerType and LoopType are cast by numeric value, so the entity and
            // contract enums must keep the same number for each member, or values map to the wrong
            // name. The Monthly, Weekly and Cron triggers are each copied whenever present,
            // whatever TriggerType says. A missing Trigger or RunJobOptions becomes null. When
            // VideoRecordOption is absent, EnableRecordVideo becomes false and VideoRecordType
            // falls back to 任务结束后 before conversion. Null Arguments stay null instead of becoming
            // an empty list.
            var dto = new TaskSchedulerDto
            {
                Id = taskScheduler.Id,
                Name = taskScheduler.Name,
                PackageId = taskScheduler.PackageId,
                PackageName = taskScheduler.PackageName,
                PackageSource = (PackageSource)taskScheduler.PackageSource,
                PackageVersion = taskScheduler.PackageVersion,
                PackageVersionId = taskScheduler.PackageVersionId,
                TriggerType = (TriggerType)taskScheduler.TriggerType,
                EndTime = taskScheduler.EndTime,
                StartTime = taskScheduler.StartTime,
                NextRunTime = taskScheduler.NextRunTime,
                Enabled = taskScheduler.Enabled,
                Trigger = taskScheduler.Trigger is null ? null : new TaskSchedulerDto.TriggerModel
                {
                    Interval = taskScheduler.Trigger.Interval,
                    ExecuteTime = taskScheduler.Trigger.ExecuteTime,
                    Monthly = taskScheduler.Trigger.Monthly is null ? null : new TaskSchedulerDto.TriggerModel.MonthlyTriggerModel
                    {
                        DayOfWeek = taskScheduler.Trigger.Monthly.DayOfWeek,
                        LoopType = (TaskSchedulerDto.TriggerModel.MonthlyTriggerModel.EnumLoopType)taskScheduler.Trigger.Monthly.LoopType,
                        Nth = taskScheduler.Trigger.Monthly.Nth,
                    },
                    Weekly = taskScheduler.Trigger.Weekly is null ? null : new TaskSchedulerDto.TriggerModel.WeeklyTriggerModel
                    {
                        DayOfWeeks = taskScheduler.Trigger.Weekly.DayOfWeeks
                    },
                    Cron = taskScheduler.Trigger.Cron is null ? null : new TaskSchedulerDto.TriggerModel.CronTriggerModel
                    {
                        CronExpression = taskScheduler.Trigger.Cron.CronExpression
                    }
                },
                RunJobOption = taskScheduler.RunJobOptions is null ? null : new RunJobOptionDto
                {
                    Arguments = taskScheduler.RunJobOptions.Arguments?.To<BraleVex.DataContract.Robot.ArgumentItem>().ToList(),
                    IsRunAsAdmin = taskScheduler.RunJobOptions.RunAsAdmin,
                    EnableRecordVideo = taskScheduler.RunJobOptions.VideoRecordOption?.EnableRecord ?? false,
                    VideoRecordType = (taskScheduler.RunJobOptions.VideoRecordOption?.RecordType ?? Common.Enums.JobVideoRecordType.任务结束后).To<BraleVex.DataContract.Robot.Enums.JobVideoRecordType>(),
                    IsNeedScreenshot = taskScheduler.RunJobOptions.IsNeedScreenshot,
                    Timeout = taskScheduler.RunJobOptions.Timeout.To<TimeoutSettingDto>()
                },
                OnRobotBusyAction = taskScheduler.OnRobotBusyAction.To<OnRobotBusyActionEnum>(),
                RetryOnFailedCount = taskScheduler.RetryOnFailedCount,
            };

            return dto;
        }

        /// <summary>
        /// 转换为 TaskScheduler, the reverse of ToDto.
        /// </summary>
        public static Service.Abstractions.Entity.TaskScheduler ToModel(this TaskSchedulerDto dto)
        {
            // A null DTO gives a null entity.
            if (dto is null) return null;
            // Copies identity, package, timing and trigger fields as ToDto does, with the same
            // numeric enum casts. NextRunTime is not set, so the new entity keeps its default
            // there. RunJobOption is converted in a single To call, not built field by field as in
            // ToDto, and a null option gives a null RunJobOptions.
            return new Service.Abstractions.Entity.TaskScheduler
            {
                Id = dto.Id,
                Name = dto.Name,
                PackageId = dto.PackageId,
                PackageName = dto.PackageName,
                PackageSource = (Service.Abstractions.Entity.PackageSource)dto.PackageSource,
                PackageVersion = dto.PackageVersion,
                PackageVersionId = dto.PackageVersionId,
                TriggerType = (Service.Abstractions.Entity.TriggerType)dto.TriggerType,
                EndTime = dto.EndTime,
                StartTime = dto.StartTime,
                Enabled = dto.Enabled,
                Trigger = dto.Trigger is null ? null : new Service.Abstractions.Entity.TaskScheduler.TriggerModel
                {
                    Interval = dto.Trigger.Interval,
                    ExecuteTime = dto.Trigger.ExecuteTime,
                    Monthly = dto.Trigger.Monthly is null ? null : new Service.Abstractions.Entity.TaskScheduler.TriggerModel.MonthlyTriggerModel
                    {
                        DayOfWeek = dto.Trigger.Monthly.DayOfWeek,
                        LoopType = (Service.Abstractions.Entity.TaskScheduler.TriggerModel.MonthlyTriggerModel.EnumLoopType)dto.Trigger.Monthly.LoopType,
                        Nth = dto.Trigger.Monthly.Nth,
                    },
                    Weekly = dto.Trigger.Weekly is null ? null : new Service.Abstractions.Entity.TaskScheduler.TriggerModel.WeeklyTriggerModel
                    {
                        DayOfWeeks = dto.Trigger.Weekly.DayOfWeeks
                    },
                    Cron = dto.Trigger.Cron is null ? null : new Service.Abstractions.Entity.TaskScheduler.TriggerModel.CronTriggerModel
                    {
                        CronExpression = dto.Trigger.Cron.CronExpression
                    }
                },
                RunJobOptions = dto.RunJobOption?.To<Service.Abstractions.Entity.RunJobOptions>(),
                OnRobotBusyAction = dto.OnRobotBusyAction.To<Service.Abstractions.Entity.OnRobotBusyActionEnum>(),
                RetryOnFailedCount = dto.RetryOnFailedCount,
            };
        }
    }
}
