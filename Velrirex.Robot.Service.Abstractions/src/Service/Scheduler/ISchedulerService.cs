/*
 * Defines the scheduler contract over TaskScheduler entities: save, get by id or package version
 * id, list, delete and get the next one. It also has a change notification and a way to register a
 * daily internal job that receives an IServiceCenter. Because it extends IService, Init is part of
 * it.
 */
using Velrirex.Robot.Service.Abstractions.Worker;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace Velrirex.Robot.Service.Abstractions.Service.Scheduler
{
    /// <summary>
    /// 调度服务
    /// </summary>
    public interface ISchedulerService : IService
    {
        /// <summary>
        /// This is a settable delegate property, not an event, so assigning with = replaces any
        /// handler set before.
        /// </summary>
        EventHandler OnTaskSchedulerChanged { get; set; }
        /// <summary>
        /// 保存Task
        /// </summary>
        /// <param name="taskScheduler"></param>
        /// <returns></returns>
        Task<Entity.TaskScheduler> Save(Entity.TaskScheduler taskScheduler);
        Entity.TaskScheduler Get(long id);
        List<Entity.TaskScheduler> Query();
        Task Delete(long id);
        Entity.TaskScheduler GetNext();
        List<Entity.TaskScheduler> QueryByPackageVersionId(string packageVersionId);
        Task AddDailyInternalTask(string jobKey, Action<IServiceCenter> action, DateTimeOffset startAt);
    }
}
