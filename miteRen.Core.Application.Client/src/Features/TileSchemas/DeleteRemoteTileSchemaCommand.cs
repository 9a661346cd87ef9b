/*
 * Deletes a tile schema remotely through MediatR. The handler opens an async scope, resolves
 * IRemoteTileSchemaService and calls Delete with the whole command, which carries Id, CompanyId
 * and the authorized RPC base data. Any outcome, reported or thrown, is turned into a Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.TileSchemas;

public sealed class DeleteRemoteTileSchemaCommand : AuthorizedRpcBase, IRequest<Result>
{
    public string Id { get; set; } = string.Empty;
    public string CompanyId { get; set; } = string.Empty;
}

public sealed class DeleteRemoteTileSchemaCommandHandler(IServiceScopeFactory scopeFactory) : IRequestHandler<DeleteRemoteTileSchemaCommand, Result>
{
    public async Task<Result> Handle(DeleteRemoteTileSchemaCommand request, CancellationToken cancellationToken)
    {
        try
        {
            await using var scope = scopeFactory.CreateAsyncScope();
            var service = scope.ServiceProvider.GetRequiredService<IRemoteTileSchemaService>();
            var (success, message) = await service.Delete(request, cancellationToken);
            // The service reports refusal as a (success, message) tuple rather than throwing, so a
            // false flag becomes a failed Result with that message.
            return success ? Result.Success() : Result.Failure(message);
        }
        catch (Exception ex)
        {
            // Uses the inner exception's message when there is one, otherwise the exception's own
            // message.
            return Result.Failure(ex.InnerException?.Message ?? ex.Message);
        }
    }
}
