/*
 * Fills a temporary SQLite log database with entries 40, 20 and 0 days old, then runs
 * LogArchiveService through start, stop and dispose. It checks which entries survive for a given
 * archive age.
 */
using Microsoft.EntityFrameworkCore;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Logger;
using miteRen.Core.Domain.Common.Entities;
using miteRen.Logger;
using miteRen.Logger.Services;

namespace Email.Tests;

public sealed class LogArchiveTests : IDisposable
{
    private readonly string path = Path.Combine(Path.GetTempPath(), $"archive-{Guid.NewGuid():N}.db");

    /// <summary>
    /// The archive age comes from each test case, while the level stays fixed at Error.
    /// </summary>
    private sealed class Settings(int days) : ILogSettingsProvider
    {
        public LogType? LoggingLevel => LogType.Error;
        public int ArchiveAfterDays => days;
        public void ResetLoggingLevel() { }
    }

    [Theory]
    [InlineData(10, 1)]  // the setting: entries older than 10 days go
    [InlineData(0, 2)]   // no setting: 30 days
    public async Task Start_deletes_the_logs_older_than_the_archive_age(int archiveAfterDays, int kept)
    {
        var factory = new LogDbContextFactory(new DbContextOptionsBuilder<LogDbContext>().UseSqlite($"Data Source={path};Pooling=false").Options);
        using (var db = factory.CreateDbContext())
        {
            db.Database.Migrate();
            db.Logs.AddRange(
                new Log { LogTitle = "old", LogTime = DateTime.Now.AddDays(-40) },
                new Log { LogTitle = "weeks", LogTime = DateTime.Now.AddDays(-20) },
                new Log { LogTitle = "today", LogTime = DateTime.Now });
            db.SaveChanges();
        }

        var archive = new LogArchiveService(factory, new Settings(archiveAfterDays));
        // The rows are read only after start, stop and dispose have all completed.
        await archive.StartAsync(CancellationToken.None);
        await archive.StopAsync(CancellationToken.None);
        await archive.DisposeAsync();

        using (var db = factory.CreateDbContext())
        {
            var titles = db.Logs.Select(l => l.LogTitle).ToList();
            // With 10 days, the 40- and 20-day entries go and 1 remains. With 0, the 30-day
            // default removes only the 40-day entry and 2 remain.
            Assert.Equal(kept, titles.Count);
            Assert.Contains("today", titles);
            Assert.DoesNotContain("old", titles);
        }
    }

    /// <summary>
    /// Pooling=false in the connection string lets the file be deleted without clearing the pools
    /// first.
    /// </summary>
    public void Dispose() => File.Delete(path);
}
