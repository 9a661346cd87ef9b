/*
 * Builds PosDbContext instances from stored options and a storage path provider for both factory
 * interfaces it implements.
 */
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Infrastructure.Client.Persistence.App
{
    public partial class PosDbContextFactory : IPosDbContextFactory, IDbContextFactory<PosDbContext>
    {
        public PosDbContextFactory(DbContextOptions<PosDbContext> options, IPosAppDataStoragePathProvider pathProvider)
        {
            Options = options;
            PathProvider = pathProvider;
        }

        /// <summary>
        /// Each call returns a new context, which the caller must dispose.
        /// </summary>
        public PosDbContext CreateDbContext()
        {
            return new PosDbContext(Options, PathProvider);
        }
    }
}
