namespace Velrirex.Robot.Service.Worker.Service.Scheduler
{
    using Velrirex.Robot.Service.Abstractions.Entity;
    using Velrirex.Robot.Service.Base;
    using Microsoft.EntityFrameworkCore;
    using Newtonsoft.Json;

    /// <summary>
    /// Context that owns the Shortcuts table; the run options are stored as JSON text.
    /// </summary>
    public class ShortcutContext : BaseDbContext
    {
        public DbSet<Shortcut> Shortcuts { get; set; }

        public ShortcutContext(string connectionString) : base(connectionString) { }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<Shortcut>().Property(p => p.RunOptions).HasConversion(p => JsonConvert.SerializeObject(p), p => JsonConvert.DeserializeObject<RunJobOptions>(p));
        }
    }
}
