/*
 * Requests the tile schema list via ITileSchemaService inside a fresh async scope, returning it as
 * a successful Result or a failure holding the exception message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.TileSchemas;

/// <summary>
/// Has no properties; it only routes to this handler and is passed on to GetSchemas.
/// </summary>
public sealed class GetTileSchemasQuery : IRequest<Result<List<TileSchemaDto>>>
{
}

public sealed class GetTileSchemasQueryHandler(IServiceScopeFactory scopeFactory) : IRequestHandler<GetTileSchemasQuery, Result<List<TileSchemaDto>>>
{
    public async Task<Result<List<TileSchemaDto>>> Handle(GetTileSchemasQuery request, CancellationToken cancellationToken)
    {
        try
        {
            await using var scope = scopeFactory.CreateAsyncScope();
            var service = scope.ServiceProvider.GetRequiredService<ITileSchemaService>();
            var schemas = await service.GetSchemas(request, cancellationToken);
            return Result<List<TileSchemaDto>>.Success(schemas);
        }
        catch (Exception ex)
        {
            return Result<List<TileSchemaDto>>.Failure(ex.Message);
        }
    }
}
