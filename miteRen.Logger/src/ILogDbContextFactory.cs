using Microsoft.EntityFrameworkCore;

namespace miteRen.Logger;

/// <summary>
/// Creates log database contexts; each caller owns and disposes the context it gets.
/// </summary>
public interface ILogDbContextFactory : IDbContextFactory<LogDbContext>
{
}
