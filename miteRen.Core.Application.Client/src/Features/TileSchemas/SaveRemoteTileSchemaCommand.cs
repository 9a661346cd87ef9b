/*
 * Saves a tile schema remotely through MediatR. The handler opens an async scope, resolves
 * IRemoteTileSchemaService and calls Save with the command, which carries the schema, CompanyId
 * and the authorized RPC base data.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.TileSchemas;

public sealed class SaveRemoteTileSchemaCommand : AuthorizedRpcBase, IRequest<Result>
{
    /// <summary>
    /// Starts as a new instance, so Schema is non-null unless a caller replaces it.
    /// </summary>
    public TileSchemaDto Schema { get; set; } = new();
    public string CompanyId { get; set; } = string.Empty;
}

public sealed class SaveRemoteTileSchemaCommandHandler(IServiceScopeFactory scopeFactory) : IRequestHandler<SaveRemoteTileSchemaCommand, Result>
{
    public async Task<Result> Handle(SaveRemoteTileSchemaCommand request, CancellationToken cancellationToken)
    {
        try
        {
            await using var scope = scopeFactory.CreateAsyncScope();
            var service = scope.ServiceProvider.GetRequiredService<IRemoteTileSchemaService>();
            var (success, message) = await service.Save(request, cancellationToken);
            // A false success flag from the service becomes a failed Result carrying the service's
            // message.
            return success ? Result.Success() : Result.Failure(message);
        }
        catch (Exception ex)
        {
            // Prefers the inner exception's message and falls back to the outer one.
            return Result.Failure(ex.InnerException?.Message ?? ex.Message);
        }
    }
}
