/*
 * Applies pending EF Core migrations through a context made by the injected factory, closing its
 * connection afterwards even when migration fails.
 */
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Application.Client.Services;
using miteRen.CodeTableMigrations;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Infrastructure.Client.Services;

public class CodeTableMigrator(ICodeTableDbContextFactory codeTableContextProvider) : ICodeTableMigrator
{
    public ICodeTableDbContextFactory CodeTableContextProvider { get; } = codeTableContextProvider;

    public async Task Migrate(CancellationToken cancellationToken = default)
    {
        await using var context = await CodeTableContextProvider.CreateDbContextAsync(cancellationToken);
        try
        {
            await context.Database.MigrateAsync(cancellationToken);
        }
        finally
        {
            // Takes no token, so a cancellation that stopped the migration cannot also stop this
            // close.
            await context.Database.CloseConnectionAsync();
        }
    }
}
