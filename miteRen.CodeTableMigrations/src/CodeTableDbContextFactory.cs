/*
 * Hands out new CodeTableDbContext instances from one options object held for the factory's
 * lifetime, serving both the application's factory interface and EF Core's.
 */
using Microsoft.EntityFrameworkCore;

namespace miteRen.CodeTableMigrations;
public class CodeTableDbContextFactory : ICodeTableDbContextFactory, IDbContextFactory<CodeTableDbContext>
{
    public CodeTableDbContextFactory(DbContextOptions<CodeTableDbContext> options)
    {
        Options = options;
    }

    public DbContextOptions<CodeTableDbContext> Options { get; }

    public CodeTableDbContext CreateDbContext()
        => new CodeTableDbContext(Options);
}
