using Microsoft.EntityFrameworkCore;
namespace miteRen.Logger
{
    public class LogDbContextFactory : ILogDbContextFactory, IDbContextFactory<LogDbContext>
    {
        public LogDbContextFactory(DbContextOptions<LogDbContext> options)
        {
            Options = options;
        }
        public DbContextOptions<LogDbContext> Options { get; }

        /// <summary>
        /// Each call returns a new LogDbContext built from the one options instance given at
        /// construction, and the caller owns and disposes it.
        /// </summary>
        public LogDbContext CreateDbContext()
        {
            return new LogDbContext(Options);
        }
    }
}
