/*
 * Fetches one tile schema by Id via ITileSchemaService inside a fresh async scope. Unlike the
 * remote tile schema commands, the query carries no authorized RPC data.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.TileSchemas;

public sealed class GetTileSchemaQuery : IRequest<Result<TileSchemaDto>>
{
    public string Id { get; set; } = string.Empty;
}

public sealed class GetTileSchemaQueryHandler(IServiceScopeFactory scopeFactory) : IRequestHandler<GetTileSchemaQuery, Result<TileSchemaDto>>
{
    public async Task<Result<TileSchemaDto>> Handle(GetTileSchemaQuery request, CancellationToken cancellationToken)
    {
        try
        {
            await using var scope = scopeFactory.CreateAsyncScope();
            var service = scope.ServiceProvider.GetRequiredService<ITileSchemaService>();
            var schema = await service.GetSchema(request, cancellationToken);
            // Whatever the service returns is wrapped as a success. Only a thrown exception
            // becomes a failure, keeping just its outer message.
            return Result<TileSchemaDto>.Success(schema);
        }
        catch (Exception ex)
        {
            return Result<TileSchemaDto>.Failure(ex.Message);
        }
    }
}
