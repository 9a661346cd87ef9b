using Microsoft.EntityFrameworkCore;

namespace miteRen.Infrastructure.Client.Persistence.App;

/// <summary>
/// Creates the contexts over the local point-of-sale database; CreateDbContext and
/// CreateDbContextAsync come from IDbContextFactory, and each context is owned by its caller.
/// </summary>
public interface IPosDbContextFactory : IDbContextFactory<PosDbContext>
{
}
