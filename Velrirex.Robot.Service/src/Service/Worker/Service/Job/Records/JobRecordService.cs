/*
 * Stores one record per job in SQLite, in a global database for a singleton service and in the
 * user's own otherwise. Init opens the database, lets it accept double-quoted string literals and
 * applies the migrations; a SqliteException there sets IsDbCorrupt, and DbCorruptFix deletes the
 * file and runs Init again. Each method opens and disposes its own context. UpsertRecord,
 * ClearLimitJob and BatchCancelJobRecord raise OnJobRecordUpdatedEvent after they write, and the
 * request form of Query turns each set filter into one predicate, all of them applied together.
 */
using System.Linq.Expressions;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using SharedResources;
using Velrirex.Robot.Common;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Model;
using Velrirex.Robot.Service.Abstractions.Service.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Abstractions.Worker.Job;

namespace Velrirex.Robot.Service.Worker.Service.Job.Records
{
    /// <summary>
    /// Keeps the job records in the user's SQLite database (Consts.Database.JobRecordDbFileName),
    /// one row per job id.
    /// </summary>
    public class JobRecordService : ServiceBase, IJobRecordService
    {
        private static readonly VelrirexLogger _logger = VelrirexLogger.GetLogger<JobRecordService>();
        /// <summary>
        /// SQLite's SQLITE_DBCONFIG_DQS_DML option, which decides whether double-quoted text in DML
        /// statements may be read as a string literal.
        /// </summary>
        private const int SqliteDbConfigDqsDml = 1013;
        /// <summary>
        /// Serialises UpsertRecord's lookup and write between threads using this instance, so two
        /// upserts for one new job id cannot both insert a row.
        /// </summary>
        private readonly object _upsertLock = new();
        /// <summary>
        /// Set by Init; every context, and DbCorruptFix's delete and re-creation, use it.
        /// </summary>
        private string _dbPath;

        public event Action OnJobRecordUpdatedEvent;

        public JobRecordService(IServiceCenter center, string sid, UserContext userContext, Autofac.IContainer container, ServiceConfig config) : base(center, sid, userContext, config)
        {
        }

        /// <summary>
        /// Set when Init hits a SqliteException and cleared by DbCorruptFix.
        /// </summary>
        public bool IsDbCorrupt { get; private set; }

        /// <summary>
        /// A fresh context per operation; callers dispose it.
        /// </summary>
        private JobRecordContext CreateContext() => new($"Data Source={_dbPath}");

        /// <summary>
        /// Brings the database up to the last migration; a file that is no database marks it
        /// corrupt.
        /// </summary>
        public override Task Init()
        {
            _dbPath = Config.IsSingleton
                ? ServiceCenter.ConfigService.GetGlobalDbPath(Consts.Database.JobRecordDbFileName)
                : ServiceCenter.ConfigService.GetUserDbPath(Sid, Consts.Database.JobRecordDbFileName);
            Directory.CreateDirectory(Path.GetDirectoryName(_dbPath));
            try
            {
                using var context = CreateContext();
                var connection = (SqliteConnection)context.Database.GetDbConnection();
                // The connection is opened here so that the option set next applies to the
                // connection Migrate then uses, since sqlite3_db_config works per connection.
                connection.Open();
                // AddRunOption quotes its strings with double quotes, which this SQLite reads as
                // strings only when asked to.
                SQLitePCL.raw.sqlite3_db_config(connection.Handle, SqliteDbConfigDqsDml, 1, out _);
                context.Database.Migrate();
            }
            catch (SqliteException ex)
            {
                // Only SQLite errors mark the database corrupt; any other exception propagates out
                // of Init.
                _logger.Error(ex, "job record db error");
                IsDbCorrupt = true;
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Starts the database again from an empty file.
        /// </summary>
        public Task DbCorruptFix()
        {
            // Pooled connections are closed first so none still holds the file when it is deleted.
            SqliteConnection.ClearAllPools();
            File.Delete(_dbPath);
            IsDbCorrupt = false;
            // If the new file fails as well, Init sets IsDbCorrupt again.
            return Init();
        }

        public void UpsertRecord(BaseInternalJob job)
        {
            var record = job.ToRecord();
            lock (_upsertLock)
            {
                using var context = CreateContext();
                // Matched by JobId, not by the primary key, so a job keeps one row however often
                // it is saved.
                var stored = context.JobRecords.FirstOrDefault(p => p.JobId == job.JobId);
                if (stored == null)
                {
                    context.JobRecords.Add(record);
                }
                else
                {
                    // The new record takes the stored row's key, so SetValues copies every other
                    // column over and leaves the key unchanged.
                    record.Id = stored.Id;
                    context.Entry(stored).CurrentValues.SetValues(record);
                }
                context.SaveChanges();
            }
            // Raised outside the lock, so handlers do not hold up other upserts.
            OnJobRecordUpdatedEvent?.Invoke();
        }

        /// <summary>
        /// Every field of the request that is set filters; a None status does not. Without an
        /// order the newest come first.
        /// </summary>
        public List<JobRecord> Query(GetJobRecordsRequest req)
        {
            var predicates = new List<Expression<Func<JobRecord, bool>>>();
            if (!string.IsNullOrEmpty(req.JobId)) predicates.Add(p => p.JobId == req.JobId);
            // MaxId pages backwards: with MaxId 100, only rows with Id 99 and below come back.
            if (req.MaxId != null) predicates.Add(p => p.Id < req.MaxId);
            if (req.Statuses?.Count > 0) predicates.Add(p => req.Statuses.Contains(p.Status));
            if (req.StatusExcluded?.Count > 0) predicates.Add(p => !req.StatusExcluded.Contains(p.Status));
            // Status and Statuses can both be set, and then both apply, so a status outside
            // Statuses matches nothing.
            if (req.Status != JobStatus.None) predicates.Add(p => p.Status == req.Status);
            if (req.JobSources?.Count > 0) predicates.Add(p => req.JobSources.Contains(p.Source));
            // A substring match on the name, not equality.
            if (!string.IsNullOrEmpty(req.WorkflowName)) predicates.Add(p => p.Name.Contains(req.WorkflowName));
            // Both date bounds are inclusive and compare against StartTime.
            if (req.StartDateTime != null) predicates.Add(p => p.StartTime >= req.StartDateTime);
            if (req.EndDateTime != null) predicates.Add(p => p.StartTime <= req.EndDateTime);
            if (!string.IsNullOrEmpty(req.PackageId)) predicates.Add(p => p.PackageId == req.PackageId);
            if (!string.IsNullOrEmpty(req.PackageVersionId)) predicates.Add(p => p.PackageVersionId == req.PackageVersionId);
            // Without a Count every match comes back. A missing OrderByField orders by Id
            // descending whatever OrderByDescending says, while a set field follows it.
            return Query(req.Count ?? int.MaxValue, predicates, null, req.OrderByField ?? Consts.OrderByField.Id, req.OrderByField == null || req.OrderByDescending);
        }

        public List<JobRecord> Query(int queryCount, Expression<Func<JobRecord, bool>>? predicate = null, Expression<Func<JobRecord, JobRecord>>? selectedProperties = null, string? orderByField = null, bool descending = false)
            => Query(queryCount, predicate == null ? null : new List<Expression<Func<JobRecord, bool>>> { predicate }, selectedProperties, orderByField, descending);

        public List<JobRecord> Query(int queryCount, List<Expression<Func<JobRecord, bool>>> predicates = null, Expression<Func<JobRecord, JobRecord>>? selectedProperties = null, string? orderByField = null, bool descending = false)
        {
            using var context = CreateContext();
            IQueryable<JobRecord> query = context.JobRecords;
            // A null list means no filter.
            foreach (var predicate in predicates ?? new List<Expression<Func<JobRecord, bool>>>())
            {
                query = query.Where(predicate);
            }
            // Any field other than JobRecordStartTime orders by Id.
            query = orderByField == Consts.OrderByField.JobRecordStartTime
                ? descending ? query.OrderByDescending(p => p.StartTime) : query.OrderBy(p => p.StartTime)
                : descending ? query.OrderByDescending(p => p.Id) : query.OrderBy(p => p.Id);
            // Take runs after ordering, so a count of 20 descending by Id yields the 20 newest
            // rows.
            query = query.Take(queryCount);
            return (selectedProperties == null ? query : query.Select(selectedProperties)).ToList();
        }

        public List<JobRecord> QueryWhile(int queryCount, Expression<Func<JobRecord, bool>>? predicate = null, string? orderByField = null, bool descending = false)
            => Query(queryCount, predicate, null, orderByField, descending);

        public JobRecord? Get(string jobId)
        {
            using var context = CreateContext();
            // Null when no record has that job id.
            return context.JobRecords.FirstOrDefault(p => p.JobId == jobId);
        }

        /// <summary>
        /// Past Consts.MaxJobRecordCount records, the oldest are deleted, Consts.JobRecordLimitCleanCount
        /// at a time, until Consts.JobRecordCountThreshold are left.
        /// </summary>
        public void ClearLimitJob()
        {
            using var context = CreateContext();
            var count = context.JobRecords.Count();
            // Nothing is pruned below MaxJobRecordCount rows; once pruning starts, it goes down to
            // JobRecordCountThreshold.
            if (count < Consts.MaxJobRecordCount)
            {
                return;
            }
            // Each round deletes at most JobRecordLimitCleanCount of the oldest rows and never
            // more than the excess: with 1,250 rows over the threshold and a clean count of 500,
            // the rounds delete 500, 500 and 250.
            for (; count > Consts.JobRecordCountThreshold; count -= Consts.JobRecordLimitCleanCount)
            {
                // Oldest means lowest Id.
                var ids = context.JobRecords.OrderBy(p => p.Id).Take(Math.Min(Consts.JobRecordLimitCleanCount, count - Consts.JobRecordCountThreshold)).Select(p => p.Id).ToList();
                // ExecuteDelete runs straight in the database, bypassing the change tracker, so no
                // SaveChanges is needed.
                context.JobRecords.Where(p => ids.Contains(p.Id)).ExecuteDelete();
            }
            OnJobRecordUpdatedEvent?.Invoke();
        }

        /// <summary>
        /// Records of jobs that never finished (the service stopped under them) end cancelled.
        /// </summary>
        public void BatchCancelJobRecord()
        {
            using var context = CreateContext();
            // One UPDATE sets every non-final record to Cancelled; the event fires only when at
            // least one row changed.
            if (context.JobRecords.Where(p => !JobConsts.FinalStatuses.Contains(p.Status)).ExecuteUpdate(s => s.SetProperty(p => p.Status, JobStatus.Cancelled)) > 0)
            {
                OnJobRecordUpdatedEvent?.Invoke();
            }
        }
    }
}
