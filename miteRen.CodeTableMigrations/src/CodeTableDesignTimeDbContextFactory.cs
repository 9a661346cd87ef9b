/*
 * Gives EF Core design-time tools a context bound to a local SQLite file, with migrations looked
 * up in this assembly. The command-line arguments are ignored.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace miteRen.CodeTableMigrations;
public class CodeTableDesignTimeDbContextFactory : IDesignTimeDbContextFactory<CodeTableDbContext>
{
    public CodeTableDbContext CreateDbContext(string[] args)
    {
        return new CodeTableDbContext(
            new DbContextOptionsBuilder<CodeTableDbContext>()
                .UseSqlite(
                    "Data Source=codetable-design-time.db;Pooling=false",
                    m => m.MigrationsAssembly(typeof(CodeTableDbContext).Assembly.FullName))
                .Options);
    }
}
