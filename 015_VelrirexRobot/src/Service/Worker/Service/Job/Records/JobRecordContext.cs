namespace Velrirex.Robot.Service.Worker.Service.Job.Records
{
    using Velrirex.Robot.Service.Abstractions.Entity;
    using Velrirex.Robot.Service.Base;
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// Context that owns the JobRecords table; the Init migration targets this type.
    /// </summary>
    public class JobRecordContext : BaseDbContext
    {
        public DbSet<JobRecord> JobRecords { get; set; }

        public JobRecordContext() : base() { }

        public JobRecordContext(string connectionString) : base(connectionString) { }
    }
}
