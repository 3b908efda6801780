namespace Velrirex.Robot.Service.Worker.Service.Job.Records
{
    using Velrirex.Robot.Service.Abstractions.Entity;
    using Velrirex.Robot.Service.Base;
    using Microsoft.EntityFrameworkCore;
    using Newtonsoft.Json;
    using Velrirex.Robot.Service.Abstractions.Model;

    /// <summary>
    /// Context that owns the JobRecords table; the Init migration targets this type.
    /// </summary>
    public class JobRecordContext : BaseDbContext
    {
        public DbSet<JobRecord> JobRecords { get; set; }

        public JobRecordContext() : base() { }

        public JobRecordContext(string connectionString) : base(connectionString) { }

        /// <summary>
        /// The run options and the output result are stored as JSON text; the exit code and the
        /// task scheduler id columns hold no nulls. Inserts read the new id back without a
        /// RETURNING clause, whose write SQLite would end outside the busy wait, so a write that
        /// meets a reader of the records failed as "database is locked".
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            var record = modelBuilder.Entity<JobRecord>();
            record.ToTable(t => t.UseSqlReturningClause(false));
            record.Property(p => p.RunOptions).HasConversion(p => JsonConvert.SerializeObject(p), p => JsonConvert.DeserializeObject<RunJobOptions>(p));
            record.Property(p => p.OutputResult).HasConversion(p => JsonConvert.SerializeObject(p), p => JsonConvert.DeserializeObject<JobOutputResult>(p));
            record.Property(p => p.ExecutorExitCode).IsRequired();
            record.Property(p => p.TaskSchedulerId).IsRequired();
        }
    }
}
