/*
 * Stored schedule that runs one package with the given RunJobOptions. It is timed by a trigger
 * kind and a TriggerModel between StartTime and an optional EndTime, with retry and busy-robot
 * settings. ToGlobalModel turns it into a GlobalTaskSchedulerModel marked as a local source.
 */
using Velrirex.Robot.Service.Abstractions.Model;
using System;
using System.Collections.Generic;

namespace Velrirex.Robot.Service.Abstractions.Entity
{
    public class TaskScheduler
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public string PackageId { get; set; }

        public string PackageName { get; set; }

        public string PackageVersion { get; set; }

        public string PackageVersionId { get; set; }

        public PackageSource PackageSource { get; set; }

        public bool Enabled { get; set; } = true;
        public DateTime? NextRunTime { get; set; }

        public TriggerType TriggerType { get; set; }
        public TriggerModel Trigger { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public RunJobOptions RunJobOptions { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public OnRobotBusyActionEnum OnRobotBusyAction { get; set; }

        public int? RetryOnFailedCount { get; set; }

        /// <summary>
        /// NextRunTime must have a value, because .Value throws InvalidOperationException when it
        /// is null. The numeric Id becomes a string and WorkflowName is left null.
        /// </summary>
        public GlobalTaskSchedulerModel ToGlobalModel()
        {
            return new GlobalTaskSchedulerModel
            {
                Id = this.Id.ToString(),
                Name = this.Name,
                NextRunTime = this.NextRunTime.Value,
                PackageName = this.PackageName,
                Source = TaskSchedulerSource.Local,
                WorkflowName = null
            };
        }

        /// <summary>
        /// Holds the trigger settings: Interval, an optional ExecuteTime, and the weekly, monthly
        /// and cron sub-models.
        /// </summary>
        public class TriggerModel
        {
            public int Interval { get; set; }
            public Nullable<TimeSpan> ExecuteTime { get; set; }
            public WeeklyTriggerModel Weekly { get; set; }
            public MonthlyTriggerModel Monthly { get; set; }
            public CronTriggerModel Cron { get; set; }

            public class CronTriggerModel
            {
                public string CronExpression { get; set; }
            }

            public class WeeklyTriggerModel
            {
                public List<DayOfWeek> DayOfWeeks { get; set; }
            }

            public class MonthlyTriggerModel
            {
                public enum EnumLoopType
                {
                    None = 0,
                    Daily,
                    Weekly,
                }
                public EnumLoopType LoopType { get; set; } = EnumLoopType.None;

                public int Nth { get; set; }
                /// <summary>
                /// Nullable, so a monthly rule may carry no weekday.
                /// </summary>
                public DayOfWeek? DayOfWeek { get; set; }
            }
        }
    }

    /// <summary>
    /// Values are numbered explicitly from 0 to 5. A new TaskScheduler's TriggerType holds None = 0
    /// until it is set.
    /// </summary>
    public enum TriggerType
    {
        None = 0,
        Once = 1,
        /// <summary>
        /// 每天
        /// </summary>
        Daily = 2,
        /// <summary>
        /// 每周
        /// </summary>
        Weekly = 3,
        /// <summary>
        /// 每月
        /// </summary>
        Monthly = 4,
        /// <summary>
        /// crontab格式
        /// </summary>
        Cron = 5,

    }

    public enum PackageSource
    {
        None = 0,
        Local = 1,
        /// <summary>
        /// Takes the value 2, following Local = 1.
        /// </summary>
        Console
    }

    public enum OnRobotBusyActionEnum
    {
        /// <summary>
        /// Cancel = 0 comes first, so it is the busy action of a new TaskScheduler.
        /// </summary>
        Cancel,
        Waiting,
    }
}
