/*
 * Stores run shortcuts, each a package reference plus run options, in a database file and turns
 * one into a job on demand. The constructor fixes the file path once: per user by sid, or
 * machine-wide when the service config is a singleton. Every method then opens and disposes its
 * own ShortcutContext, so no context outlives a call. Init has to run before the first query
 * because it is what creates the table. ExecuteAsync reads a stored shortcut, builds a job from it
 * through SchedulerService.CreateJob and hands it to the job service of the same service center.
 */
using Microsoft.EntityFrameworkCore;
using Velrirex.Robot.Common;
using Velrirex.Robot.Common.Enums;
using Velrirex.Robot.Service.Abstractions.Entity;
using Velrirex.Robot.Service.Abstractions.Service.Scheduler.Dto;
using Velrirex.Robot.Service.Abstractions.Worker;
using Velrirex.Robot.Service.Base;

namespace Velrirex.Robot.Service.Worker.Service.Scheduler
{
    /// <summary>
    /// Keeps the shortcuts in the SQLite database "sc" under the user's data folder (the machine's
    /// for a singleton service); executing one queues a job of its package with its run options.
    /// </summary>
    public class ShortcutService : ServiceBase, IShortcutService
    {
        private readonly string _connectionString;

        public ShortcutService(IServiceCenter center, string sid, UserContext userContext, Autofac.IContainer container, ServiceConfig config) : base(center, sid, userContext, config)
        {
            var dbPath = Config.IsSingleton
                ? center.ConfigService.GetGlobalDbPath(Consts.Database.ShortcutDbFileName)
                : center.ConfigService.GetUserDbPath(sid, Consts.Database.ShortcutDbFileName);
            // Creating the folder first lets the database file be created on first use, even in a
            // fresh profile.
            Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
            _connectionString = $"Data Source={dbPath}";
        }

        private ShortcutContext CreateContext() => new ShortcutContext(_connectionString);

        public override Task Init()
        {
            using (var context = CreateContext())
            {
                // EnsureCreated builds the schema only when the database has none; it does not
                // change the tables of an existing file.
                context.Database.EnsureCreated();
            }
            return Task.CompletedTask;
        }

        public async Task<Shortcut> GetAsync(string id, CancellationToken token = default)
        {
            using var context = CreateContext();
            // Null when no shortcut has that id; ExecuteAsync turns that into an
            // ArgumentException.
            return await context.Shortcuts.FirstOrDefaultAsync(p => p.Id == id, token);
        }

        /// <summary>
        /// The shortcuts whose name contains name; all of them for an empty name.
        /// </summary>
        public async Task<List<Shortcut>> QueryAsync(string name, CancellationToken token = default)
        {
            using var context = CreateContext();
            // The empty check is part of the query, so a null or empty name matches every row;
            // "rep" would match a shortcut named "Weekly report".
            return await context.Shortcuts.Where(p => string.IsNullOrEmpty(name) || p.Name.Contains(name)).ToListAsync(token);
        }

        public async Task<string> ExecuteAsync(ExecuteShortcutRequest req, CancellationToken token = default)
        {
            var shortcut = await GetAsync(req.Id, token) ?? throw new ArgumentException("shortcut not found");
            var job = SchedulerService.CreateJob(shortcut.PackageSource, shortcut.PackageId, shortcut.PackageName, shortcut.PackageVersionId, shortcut.PackageVersion, shortcut.RunOptions);
            // The trigger fields are set after CreateJob, so the job records the Windows user and
            // target session of this request, not anything stored with the shortcut.
            job.TriggeredType = JobTriggeredType.Monitor;
            job.TriggeredWindowsUserName = req.WindowsUserName;
            job.TargetSessionId = req.TargetSessionId;
            ServiceCenter.JobService.Add(job);
            return job.JobId;
        }

        /// <summary>
        /// A request without an id makes a new shortcut; one with an id replaces that shortcut.
        /// </summary>
        public async Task<Shortcut> SaveAsync(SaveShortcutRequest req, CancellationToken token = default)
        {
            var shortcut = req.To<Shortcut>();
            // An id is generated only when the request carries none, so a new shortcut's id is
            // known only from the returned object.
            shortcut.Id ??= Guid.NewGuid().ToString();
            using (var context = CreateContext())
            {
                // The existence check and the write share one context. Update marks every column
                // modified, so fields the request leaves unset overwrite the stored values with
                // their defaults.
                if (await context.Shortcuts.AnyAsync(p => p.Id == shortcut.Id, token))
                {
                    context.Update(shortcut);
                }
                else
                {
                    context.Add(shortcut);
                }
                await context.SaveChangesAsync(token);
            }
            return shortcut;
        }

        public async Task DeleteAsync(string id, CancellationToken token = default)
        {
            using var context = CreateContext();
            // ExecuteDeleteAsync sends one DELETE without loading the row; an unknown id deletes
            // nothing and raises no error.
            await context.Shortcuts.Where(p => p.Id == id).ExecuteDeleteAsync(token);
        }
    }
}
