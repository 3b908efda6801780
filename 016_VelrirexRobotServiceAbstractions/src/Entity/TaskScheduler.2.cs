using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Attributes;
using Velrirex.Robot.Common.Consts;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Common.Helpers;
using Velrirex.Robot.Common.Interface;
using Velrirex.Robot.Common.Models;
using Velrirex.Robot.Common.Models.TaskScheduler;
using Velrirex.Robot.Service.Abstractions.Dto;
using Velrirex.Robot.Service.Abstractions.Worker.Console.Model;
using Newtonsoft.Json;
using System;

namespace Velrirex.Robot.Service.Abstractions.Entity
{
    /// <summary>
    /// How a scheduled task fires; stored by number, so existing values must not be renumbered.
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

    /// <summary>
    /// Console is implicitly 2.
    /// </summary>
    public enum PackageSource
    {
        None = 0,
        Local = 1,
        Console
    }

    /// <summary>
    /// What a scheduled run does when the robot is busy; the values are implicit, so Cancel is 0
    /// and Waiting is 1.
    /// </summary>
    public enum OnRobotBusyActionEnum
    {
        Cancel,
        Waiting,
    }
}
