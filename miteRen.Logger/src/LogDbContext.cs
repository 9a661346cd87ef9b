/*
 * Entity Framework Core context over the Logs table, with its mapping taken from LogConfiguration;
 * each helper method commits at once, so callers such as the logger and archive services need not
 * call SaveChanges themselves.
 */
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Common.Entities;
using miteRen.Logger.Configurations;

namespace miteRen.Logger;

public class LogDbContext : DbContext
{
    public LogDbContext(DbContextOptions<LogDbContext> options) : base(options)
    {
    }

    public DbSet<Log> Logs { get; set; }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        LogConfiguration.ApplyConfiguration(modelBuilder.Entity<Log>());

        base.OnModelCreating(modelBuilder);
    }

    public void InsertLog(Log log)
    {
        Logs.Add(log);
        this.SaveChanges();
    }

    public void InsertLogs(IEnumerable<Log> logList)
    {
        Logs.AddRange(logList);
        this.SaveChanges();
    }

    public void ClearLogs()
    {
        // ExecuteDelete sends one DELETE for every row straight to the database, without loading
        // or tracking entities.
        Logs.ExecuteDelete();
        this.SaveChanges();
    }

    public override void Dispose()
    {
        base.Dispose();
        GC.SuppressFinalize(this);
    }
}
