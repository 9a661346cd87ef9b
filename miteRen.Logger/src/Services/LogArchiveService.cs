/*
 * Hosted service that periodically deletes log rows older than a configured number of days.
 * StartAsync awaits one cleanup pass before returning, then a timer repeats the pass every 24
 * hours until StopAsync halts it. Each pass opens its own context from the factory, and a
 * five-minute guard under a lock keeps back-to-back passes from both running.
 */
using System.Diagnostics;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Hosting;
using miteRen.Common.Interfaces.Logger;

namespace miteRen.Logger.Services;

public class LogArchiveService : IHostedService, IAsyncDisposable
{
    private readonly IDbContextFactory<LogDbContext> Factory;
    private readonly int _archiveAfterDays;
    private Timer? _timer;
    private readonly Lock _archiveLock;
    private DateTime _lastRun;

    public LogArchiveService(IDbContextFactory<LogDbContext> factory, ILogSettingsProvider settings)
    {
        Factory = factory;
        // A setting of zero or below falls back to 30 days; for example 0 gives a cutoff 30 days
        // before now.
        _archiveAfterDays = settings.ArchiveAfterDays <= 0 ? 30 : settings.ArchiveAfterDays;
        _archiveLock = new Lock();
        _lastRun = DateTime.MinValue;
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        if (_archiveAfterDays == 0)
            return;

        await Task.Run(async () =>
        {
            await ArchiveOldLogsAsync(cancellationToken);
        }, cancellationToken);

        _timer = new Timer(async _ => 
        {
            await ArchiveOldLogsAsync(cancellationToken);
        }, null, TimeSpan.FromHours(24), TimeSpan.FromHours(24));
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        _timer?.Change(Timeout.Infinite, 0);
        return Task.CompletedTask;
    }

    private async Task ArchiveOldLogsAsync(CancellationToken cancellationToken)
    {
        try
        {
            using (_archiveLock.EnterScope())
            {
                // The timestamp is checked and set inside the lock, so of two passes starting
                // within five minutes only the first continues.
                if ((DateTime.Now - _lastRun).TotalMinutes < 5)
                    return;
                _lastRun = DateTime.Now;
            }

            var cutoff = DateTime.Now.AddDays(-_archiveAfterDays);
            await using var context = await Factory.CreateDbContextAsync(cancellationToken);

            // Matching rows are loaded and tracked, then removed through RemoveRange and
            // SaveChangesAsync.
            var oldLogs = await context.Logs
                .Where(l => l.LogTime < cutoff)
                .ToListAsync(cancellationToken);

            if (oldLogs.Count == 0)
                return;

            context.Logs.RemoveRange(oldLogs);
            await context.SaveChangesAsync(cancellationToken);
        }
        catch (Exception ex)
        {
            // Failures, cancellation included, are traced and swallowed, so neither StartAsync nor
            // the timer callback sees them.
            Trace.TraceError($"[LogArchiveService] Archive error: {ex}");
        }
    }

    public ValueTask DisposeAsync()
    {
        GC.SuppressFinalize(this);
        return _timer?.DisposeAsync() ?? ValueTask.CompletedTask;
    }
}
