/*
 * Builds a new PosDbContext on each call from injected options, handing over the same path
 * provider, and serves both EF Core's factory interface and the app's own.
 */
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Infrastructure.Client.Persistence.App;
public partial class PosDbContextFactory : IDbContextFactory<PosDbContext>, IPosDbContextFactory
{
    public PosDbContextFactory(DbContextOptions<PosDbContext> options, IPosAppDataStoragePathProvider pathProvider)
    {
        Options = options;
        PathProvider = pathProvider;
    }

    public DbContextOptions<PosDbContext> Options { get; }
    public IPosAppDataStoragePathProvider PathProvider { get; }

    public PosDbContext CreateDbContext()
    {
        return new PosDbContext(Options, PathProvider);
    }
}
