/*
 * Checks that the migrate command ensures the storage path before it migrates, and that a migrator
 * fault becomes a failed result carrying the exception's message rather than an exception from
 * Send.
 */
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Features.PosAppContext.Commands;
using miteRen.Core.Application.Client.Services;

namespace Application.Tests;

public class MigrateMainDatabaseTests
{
    [Fact]
    public async Task Storage_path_is_ensured_before_migration_and_a_failed_migration_is_a_failed_result()
    {
        var steps = new List<string>();
        // The fake reads migrationFault on every call, so setting it later makes the second send
        // fault without building a new mediator.
        Exception? migrationFault = null;
        var mediator = Mediator.Create(s =>
        {
            s.AddSingleton(Fake<IPosAppDataStoragePathProvider>.With(new()
            {
                ["EnsureAppDataStoragePath"] = _ => { steps.Add("path"); return null; },
            }));
            s.AddSingleton(Fake<IMainDbMigrator>.With(new()
            {
                ["Migrate"] = _ => { steps.Add("migrate"); return migrationFault == null ? Task.CompletedTask : Task.FromException(migrationFault); },
            }));
        });

        Assert.True((await mediator.Send(new MigrateMainDatabaseCommand())).Succeeded);
        // The recorded order proves the path step runs first; swapping the two calls in the
        // handler would fail here.
        Assert.Equal(["path", "migrate"], steps);

        migrationFault = new IOException("disk full");
        var failed = await mediator.Send(new MigrateMainDatabaseCommand());
        Assert.False(failed.Succeeded);
        Assert.Equal("disk full", Assert.Single(failed.Errors).Error);
    }
}
