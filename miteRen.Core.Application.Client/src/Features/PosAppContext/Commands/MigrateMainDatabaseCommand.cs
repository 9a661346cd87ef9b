using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.PosAppContext.Commands;

/// <summary>
/// Represents a command to migrate the database structure for the point-of-sale application.
/// Implements <see cref="IRequest{Result}"/> to return a result indicating success or failure.
/// </summary>
public class MigrateMainDatabaseCommand : IRequest<Result>;

/// <summary>
/// Handles <see cref="MigrateMainDatabaseCommand"/> by ensuring the storage path exists and executing the database migration.
/// </summary>
/// <remarks>
/// It uses the injected storage path provider and a migrator resolved per call, executes the migration logic, and returns a result indicating success or failure.
/// </remarks>
public class MigrateMainDatabaseCommandHandler : IRequestHandler<MigrateMainDatabaseCommand, Result>
{
    /// <summary>
    /// Initializes a new instance of <see cref="MigrateMainDatabaseCommandHandler"/>.
    /// </summary>
    /// <param name="storagePathProvider">Provider for POS application data storage paths.</param>
    /// <param name="serviceScopeFactory">Gives each migration a scope of its own for the main database migrator.</param>
    public MigrateMainDatabaseCommandHandler(
        IPosAppDataStoragePathProvider storagePathProvider,
        IServiceScopeFactory serviceScopeFactory)
    {
        StoragePathProvider = storagePathProvider;
        ServiceScopeFactory = serviceScopeFactory;
    }

    /// <summary>
    /// Gets the path provider for POS application data storage.
    /// </summary>
    public IPosAppDataStoragePathProvider StoragePathProvider { get; }

    /// <summary>
    /// The main database migrator is resolved from a new scope at each call, so it opens the database
    /// of the company that is current then (its connection string is fixed per scope).
    /// </summary>
    public IServiceScopeFactory ServiceScopeFactory { get; }

    /// <summary>
    /// Handles the execution of <see cref="MigrateMainDatabaseCommand"/>.
    /// </summary>
    /// <param name="request">The command containing parameters for the query.</param>
    /// <param name="cancellationToken">A <see cref="CancellationToken"/> for task cancellation.</param>
    /// <returns>
    /// A <see cref="Task{Result}"/> representing the asynchronous operation. 
    /// The <see cref="Result"/> contains the outcome of the operation when awaited.
    /// </returns>
    public async Task<Result> Handle(MigrateMainDatabaseCommand request, CancellationToken cancellationToken)
    {
        // Any exception, including one from the migration itself, is returned as a failed Result
        // rather than rethrown.
        try
        {
            // Without a path provider the storage folder cannot be ensured, so the handler stops
            // before any migration is attempted.
            if (StoragePathProvider == null)
                return await Result.FailureAsync("StoragePathProvider is null!");

            // The storage path must exist before the migrator runs, because the main database
            // lives under it.
            StoragePathProvider.EnsureAppDataStoragePath();

            // If no migrator is registered, the migration is skipped and the handler still reports
            // success once the path is ensured.
            using var scope = ServiceScopeFactory.CreateScope();
            var mainDbMigrator = scope.ServiceProvider.GetService<IMainDbMigrator>();
            if (mainDbMigrator != null)
                await mainDbMigrator.Migrate(cancellationToken);

            return await Result.SuccessAsync();
        }
        catch (Exception ex)
        {
            return await Result.FailureAsync(ex.Message);
        }
    }
}
