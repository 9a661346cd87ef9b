/*
 * Registers dependency injection services for two SQLite databases, main and code table, each with
 * a scoped context factory and a migrator. Each context's options are built inside a scope: the
 * registered path provider first makes sure the storage folder exists, then gives the file path
 * for the connection string. Call it with the app's concrete path provider type.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using miteRen.CodeTableMigrations;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client.Persistence.App;
using miteRen.Infrastructure.Client.Services;

namespace miteRen.Infrastructure.Client.Extensions;
public static class ServiceExtension
{
    /// <summary>
    /// Built once and shared by both context setups, so every scope reuses the same debug logger
    /// factory.
    /// </summary>
    private static readonly ILoggerFactory DebugLoggerFactory = LoggerFactory.Create(builder => builder.AddDebug());
    public static IServiceCollection AddAppPersistence<TPosAppDataStoragePathProvider>(this IServiceCollection services) where TPosAppDataStoragePathProvider : PosAppDataStoragePathProviderBase
    {
        services.AddScoped<IPosAppDataStoragePathProvider, TPosAppDataStoragePathProvider>();

        services
            .AddScoped<IPosDbContextFactory, PosDbContextFactory>()
            .AddScoped<IMainDbMigrator, MainDbMigrator>()
            .AddDbContextFactory<PosDbContext, PosDbContextFactory>((s, b) =>
            {
                var pathProvider = s.GetRequiredService<IPosAppDataStoragePathProvider>();

                // Runs before the connection string is built so SQLite can create the database
                // file inside a folder that already exists.
                pathProvider.EnsureAppDataStoragePath();

                // Pooling=false means no pooled connection keeps the file open after a context is
                // disposed.
                var connection = $"Data Source={pathProvider.GetMainDBFilePath()};Pooling=false";

                b.UseLoggerFactory(DebugLoggerFactory); //this logs db queries in the debug output
                // Migrations are looked up in the assembly that defines the context.
                b.UseSqlite(connection, m => m.MigrationsAssembly(typeof(PosDbContext).Assembly.FullName));
            }
            , ServiceLifetime.Scoped);

        services.AddScoped<ICodeTableDbContextFactory, CodeTableDbContextFactory>();

        services.AddScoped<ICodeTableMigrator, CodeTableMigrator>();

        // Mirrors the main database setup but targets the code table file.
        services.AddDbContextFactory<CodeTableDbContext, CodeTableDbContextFactory>((IServiceProvider s, DbContextOptionsBuilder b) =>
        {
            var pathProvider = s.GetRequiredService<IPosAppDataStoragePathProvider>();

            pathProvider.EnsureAppDataStoragePath();

            var connection = $"Data Source={pathProvider.GetCodeTableDbFilePath()};Pooling=false";

            b.UseLoggerFactory(DebugLoggerFactory); //this logs db queries in the debug output
            b.UseSqlite(connection, m => m.MigrationsAssembly(typeof(CodeTableDbContext).Assembly.FullName));
        }
            , ServiceLifetime.Scoped);

        return services;
    }
}
