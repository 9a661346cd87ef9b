using MediatR;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Services;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;
public class MainDbMigrator : IMainDbMigrator
{
    public MainDbMigrator(IPosDbContextFactory posDbcontextFactory)
    {
        PosDbcontextFactory = posDbcontextFactory;
    }

    public IPosDbContextFactory PosDbcontextFactory { get; }

    public async Task Migrate(CancellationToken cancellationToken = default)
    {
        // await using disposes the context after the finally block has run.
        await using var context = await PosDbcontextFactory.CreateDbContextAsync(cancellationToken);
        try
        {
            // 1. Run EF Core migrations
            await context.MigrateDatabase(cancellationToken);

            // 2. Enable WAL mode
            using (var cmd = context.Database.GetDbConnection().CreateCommand())
            {
                // The raw command runs on the context's connection, which must be open before it
                // executes.
                await context.Database.OpenConnectionAsync(cancellationToken);
                // WAL journal mode is stored in the database file, so later connections keep it.
                cmd.CommandText = "PRAGMA journal_mode=WAL;";
                await cmd.ExecuteNonQueryAsync(cancellationToken);

                // Set the auto-checkpoint interval
                await using var cmdAutoCheckpoint = context.Database.GetDbConnection().CreateCommand();
                await context.Database.OpenConnectionAsync(cancellationToken);
                // Checkpoints the write-ahead log into the main database once it grows to 100
                // pages.
                cmdAutoCheckpoint.CommandText = "PRAGMA wal_autocheckpoint=100;";
                await cmdAutoCheckpoint.ExecuteNonQueryAsync(cancellationToken);
                await context.Database.CloseConnectionAsync();
            }

        }
        finally
        {
            await context.Database.CloseConnectionAsync();
        }
    }
}
