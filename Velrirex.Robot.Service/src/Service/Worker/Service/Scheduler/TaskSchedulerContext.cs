/*
 * Maps the TaskSchedulers table for EF Core and keeps two object-valued columns, Trigger and
 * RunJobOptions, as JSON text, converted with Newtonsoft.Json on every save and load.
 */
namespace Velrirex.Robot.Service.Worker.Service.Scheduler
{
    using Velrirex.Robot.Service.Abstractions.Entity;
    using Velrirex.Robot.Service.Base;
    using Microsoft.EntityFrameworkCore;
    using Newtonsoft.Json;

    /// <summary>
    /// Context that owns the TaskSchedulers table; the trigger and the run options are stored as
    /// JSON text.
    /// </summary>
    public class TaskSchedulerContext : BaseDbContext
    {
        public DbSet<TaskScheduler> TaskSchedulers { get; set; }

        public TaskSchedulerContext(string connectionString) : base(connectionString) { }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            var scheduler = modelBuilder.Entity<TaskScheduler>();
            // Stored rows are read back into TriggerModel, so its shape must stay compatible with
            // the JSON already saved.
            scheduler.Property(p => p.Trigger).HasConversion(p => JsonConvert.SerializeObject(p), p => JsonConvert.DeserializeObject<TaskScheduler.TriggerModel>(p));
            scheduler.Property(p => p.RunJobOptions).HasConversion(p => JsonConvert.SerializeObject(p), p => JsonConvert.DeserializeObject<RunJobOptions>(p));
        }
    }
}
