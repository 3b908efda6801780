using Microsoft.EntityFrameworkCore;

namespace Velrirex.Robot.Service.Base;

/// <summary>
/// Base of the service's SQLite contexts; the connection string names the database file.
/// </summary>
public class BaseDbContext : DbContext
{
    private readonly string _connectionString;

    public BaseDbContext() { }

    public BaseDbContext(string connectionString)
    {
        _connectionString = connectionString;
    }

    protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
    {
        optionsBuilder.UseSqlite(_connectionString);
    }
}
