namespace Velrirex.Robot.Service.Worker.Service.LocalPackages
{
    using Velrirex.Robot.Service.Abstractions.Entity;
    using Velrirex.Robot.Service.Base;
    using Microsoft.EntityFrameworkCore;

    /// <summary>
    /// Context that owns the LocalPackages table and the LocalPackageFiles table that holds each
    /// package's file.
    /// </summary>
    public class LocalPackageContext : BaseDbContext
    {
        public DbSet<LocalPackage> LocalPackages { get; set; }

        public DbSet<LocalPackageFile> LocalPackageFiles { get; set; }

        public LocalPackageContext() : base() { }

        public LocalPackageContext(string connectionString) : base(connectionString) { }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<LocalPackage>(b =>
            {
                // Arguments is read from Parameters, so it has no column.
                b.Ignore(p => p.Arguments);
                b.Property<bool>(nameof(LocalPackage.IsRunAsAdmin)).HasDefaultValue(false);
                b.Property(p => p.UploadTime).IsRequired();
                b.HasOne(p => p.FileInfo)
                    .WithOne(p => p.LocalPackage)
                    .HasForeignKey<LocalPackageFile>(p => p.LocalPackageId)
                    .OnDelete(DeleteBehavior.Cascade);
            });
        }
    }
}
