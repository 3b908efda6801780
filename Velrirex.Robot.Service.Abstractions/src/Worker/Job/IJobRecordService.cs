/*
 * Persists and queries job records. UpsertRecord writes from a BaseInternalJob. Query overloads
 * filter by a request object or by expression trees, with an optional projection, an ordering
 * field given by name, and a direction. Get looks up a record by job id, and
 * OnJobRecordUpdatedEvent signals updates. Database health is exposed through IsDbCorrupt and
 * DbCorruptFix, alongside the bulk operations ClearLimitJob and BatchCancelJobRecord.
 */
using System;
using System.Collections.Generic;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Velrirex.Robot.Service.Abstractions.Worker.Job
{
    public interface IJobRecordService : IService
    {
        void UpsertRecord(BaseInternalJob job);
        /// <summary>
        /// The two expression-based Query overloads below differ only in taking one predicate or a
        /// list, and both default that argument. A call such as Query(10) or Query(10, null)
        /// matches both equally and will not compile, so pass a typed predicate or list to choose
        /// one.
        /// </summary>
        List<JobRecord> Query(GetJobRecordsRequest req);
        /// <summary>
        /// 查询作业记录
        /// </summary>
        /// <param name="queryCount">最多返回条数</param>
        /// <param name="predicate">筛选关键字</param>
        /// <param name="selectedProperties">选择性的需要返回的字段</param>
        /// <param name="orderByField">需要排序的字段</param>
        /// <param name="descending">是否倒序</param>
        /// <returns></returns>
        List<JobRecord> Query(int queryCount,
            Expression<Func<JobRecord, bool>>? predicate = null,
            Expression<Func<JobRecord, JobRecord>>? selectedProperties = null,
            string? orderByField = null,
            bool descending = false);
        /// <summary>
        /// 查询作业记录
        /// </summary>
        /// <param name="queryCount">最多返回条数</param>
        /// <param name="predicates">筛选关键字</param>
        /// <param name="selectedProperties">选择性的需要返回的字段</param>
        /// <param name="orderByField">需要排序的字段</param>
        /// <param name="descending">是否倒序</param>
        /// <returns></returns>
        List<JobRecord> Query(int queryCount,
            List<Expression<Func<JobRecord, bool>>> predicates = null,
            Expression<Func<JobRecord, JobRecord>>? selectedProperties = null,
            string? orderByField = null,
            bool descending = false);
        /// <summary>
        /// QueryWhile has the same shape as the single-predicate Query, except that it takes no
        /// projection argument.
        /// </summary>
        List<JobRecord> QueryWhile(int queryCount, Expression<Func<JobRecord, bool>>? predicate = null, string? orderByField = null, bool descending = false);
        /// <summary>
        /// Returns a nullable record, so an unknown jobId must be handled as null.
        /// </summary>
        JobRecord? Get(string jobId);
        /// <summary>
        /// trigger when job record updated
        /// </summary>
        event Action OnJobRecordUpdatedEvent;
        void ClearLimitJob();
        /// <summary>
        /// IsDbCorrupt is a read-only flag, and DbCorruptFix is its awaitable counterpart.
        /// </summary>
        bool IsDbCorrupt { get; }
        Task DbCorruptFix();
        void BatchCancelJobRecord();
    }
}
