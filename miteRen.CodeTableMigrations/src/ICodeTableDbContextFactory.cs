using Microsoft.EntityFrameworkCore;

namespace miteRen.CodeTableMigrations;
/// <summary>
/// Creates code-table contexts; each caller owns and disposes the context it gets.
/// </summary>
public interface ICodeTableDbContextFactory : IDbContextFactory<CodeTableDbContext>
{
    /// <summary>
    /// Same as CreateDbContext.
    /// </summary>
    CodeTableDbContext CreateContext() => CreateDbContext();
}
