/*
 * Runs the program's log database and LoggerService on a SQLite file in the temp folder. The tests
 * check that migration creates the Logs table, that an Error entry is stored once while an Info
 * entry is dropped, and that stored entries are passed to ILogEmitter and then removed. Polling
 * loops wait for the background writer, and Dispose clears the connection pools before deleting
 * the file.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces.Logger;
using miteRen.Logger;
using miteRen.Logger.Services;

namespace Data.Tests;

public class LogDatabaseTests : IDisposable
{
    /// <summary>
    /// A fresh file name per test instance keeps each test's database separate.
    /// </summary>
    private readonly string _path = Path.Combine(Path.GetTempPath(), $"log-{Guid.NewGuid():N}.db");

    /// <summary>
    /// With pooling off, disposed contexts release the file, so Dispose can delete it.
    /// </summary>
    private LogDbContextFactory CreateFactory() => new(
        new DbContextOptionsBuilder<LogDbContext>().UseSqlite($"Data Source={_path};Pooling=false").Options);

    private sealed class Settings : ILogSettingsProvider
    {
        /// <summary>
        /// At level Error, the Info entry logged in the tests is expected to be dropped.
        /// </summary>
        public LogType? LoggingLevel => LogType.Error;
        public int ArchiveAfterDays => 30;
        public void ResetLoggingLevel() { }
    }

    /// <summary>The back end's log upload: out of reach, or, given a list, taking each upload into it.</summary>
    private sealed class Emitter(System.Collections.Concurrent.ConcurrentQueue<AdminServiceLogDto>? sent = null) : ILogEmitter
    {
        public Task<bool> EmitLogs(AdminServiceLogDto Log)
        {
            // Without a queue the upload reports false, as an unreachable upload would; with one
            // it records the upload and reports true.
            sent?.Enqueue(Log);
            return Task.FromResult(sent != null);
        }
    }

    [Fact]
    public void StartupMigrationCreatesTheLogsTable()
    {
        // The same calls as the app's start: Migrate, then EnsureCreated.
        using var db = CreateFactory().CreateDbContext();
        db.Database.Migrate();
        db.Database.EnsureCreated();
        Assert.Equal(0, db.Logs.Count());
        // After Migrate and then EnsureCreated, no migration may remain pending.
        Assert.Empty(db.Database.GetPendingMigrations());
    }

    [Fact]
    public async Task EntryWrittenThroughLoggerServiceIsStoredOnce()
    {
        var factory = CreateFactory();
        using (var db = factory.CreateDbContext())
            db.Database.Migrate();

        var logger = new LoggerService(factory, new Settings(), new Emitter());
        // The write scheduler subscribes on a new thread; an entry logged before that is only queued.
        await Task.Delay(500);
        logger.AddToLog("Title", "Value", LogType.Error);
        logger.AddToLog("Too detailed", "Dropped", LogType.Info);

        List<miteRen.Core.Domain.Common.Entities.Log> logs = [];
        // Polls up to 50 times, 200 ms apart (about 10 seconds), until the first row appears.
        for (var i = 0; i < 50 && logs.Count == 0; i++)
        {
            await Task.Delay(200);
            using var db = factory.CreateDbContext();
            logs = db.Logs.AsNoTracking().ToList();
        }
        // Two more write windows pass without a second copy.
        await Task.Delay(4500);
        using (var db = factory.CreateDbContext())
            logs = db.Logs.AsNoTracking().ToList();

        // Exactly one row shows that the Info entry was dropped and the Error entry was not
        // written twice.
        var log = Assert.Single(logs);
        Assert.Equal(("Title", "Value", LogType.Error), (log.LogTitle, log.Value, log.LogType));
    }

    [Fact]
    public async Task StoredEntriesAreUploadedOnceLoggingPausesAndThenLeaveTheTable()
    {
        var factory = CreateFactory();
        using (var db = factory.CreateDbContext())
            db.Database.Migrate();

        var sent = new System.Collections.Concurrent.ConcurrentQueue<AdminServiceLogDto>();
        var logger = new LoggerService(factory, new Settings(), new Emitter(sent));
        await Task.Delay(500);
        logger.AddToLog("Title", "Value", LogType.Error);

        // Written within 2 seconds, uploaded 15 seconds after the last write.
        var stored = -1;
        // Polls up to 100 times, 250 ms apart (about 25 seconds), until an upload has been seen
        // and the table is empty again.
        for (var i = 0; i < 100 && (sent.IsEmpty || stored != 0); i++)
        {
            await Task.Delay(250);
            using var db = factory.CreateDbContext();
            stored = db.Logs.Count();
        }

        // Exactly one upload carrying exactly one log, with zero rows left in the table.
        var log = Assert.Single(Assert.Single(sent).Logs);
        Assert.Equal(("Title", "Value", 0), (log.LogTitle, log.Value, stored));
    }

    public void Dispose()
    {
        // Clearing the pools first releases any connection that still holds the file.
        SqliteConnection.ClearAllPools();
        File.Delete(_path);
    }
}
