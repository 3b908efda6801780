namespace Velrirex.Robot.Service.Worker.Service.Console
{
    using Velrirex.Robot.Service.Abstractions.Entity;
    using Velrirex.Robot.Service.Base;
    using Microsoft.EntityFrameworkCore;
    using Newtonsoft.Json;

    /// <summary>
    /// Context that owns the console users (the signed-in one and those signed in before) and the
    /// ConsoleRequestRecords retry queue. A user's Properties are kept as JSON text.
    /// </summary>
    public class ConsoleCommunicationContext : BaseDbContext
    {
        public DbSet<ConsoleUser> ConsoleUsers { get; set; }

        public DbSet<HistoryConsoleUser> HistoryConsoleUsers { get; set; }

        public DbSet<ConsoleRequestRecord> ConsoleRequestRecords { get; set; }

        public ConsoleCommunicationContext() : base() { }

        public ConsoleCommunicationContext(string connectionString) : base(connectionString) { }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<ConsoleUser>().Property(p => p.Properties).HasConversion(
                p => JsonConvert.SerializeObject(p), p => JsonConvert.DeserializeObject<Dictionary<string, string>>(p));
            modelBuilder.Entity<HistoryConsoleUser>().Property(p => p.Properties).HasConversion(
                p => JsonConvert.SerializeObject(p), p => JsonConvert.DeserializeObject<Dictionary<string, string>>(p));
        }
    }
}
