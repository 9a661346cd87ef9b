/*
 * Sends tile schema saves and deletes to a remote gRPC service. Each method gets a client from
 * PrepareClient with its command, builds the request by hand from the command's fields, awaits the
 * unary call and returns the reply's Status and Message as a tuple.
 */
using miteRen.Common.Interfaces;
using miteRen.Common.Models.TileSchemas;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.TileSchemas;
using miteRen.gRPC.Client;
using miteRen.gRPC.Protos;

using static miteRen.gRPC.Protos.TileSchemasRpc;

namespace miteRen.Infrastructure.Client.Services;

public sealed class RemoteTileSchemaService : BaseRpcClient<TileSchemasRpcClient>, IRemoteTileSchemaService
{
    #region ** constructors..

    public RemoteTileSchemaService(
        GrpcChannelProvider channelProvider,
        IVersionService versionService)
        : base(channelProvider, versionService)
    {
    }

    #endregion

    public async Task<(bool Success, string Message)> Save(SaveRemoteTileSchemaCommand command, CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(command);
        // The schema definition is sent as the string that TileSchemaJson.Serialize returns, not
        // as a structured message, while the other fields are copied one by one.
        var request = new TileSchemaRequest
        {
            Id = command.Schema.Id,
            Name = command.Schema.Name,
            CompanyId = command.CompanyId,
            Active = command.Schema.Active,
            Schema = TileSchemaJson.Serialize(command.Schema.Definition)
        };

        var response = await client.SaveTileSchemaAsync(request, cancellationToken: cancellationToken);

        // A false Status is handed back as data rather than thrown, but a failed call itself
        // surfaces as an exception from the await.
        return (response.Status, response.Message);
    }

    public async Task<(bool Success, string Message)> Delete(DeleteRemoteTileSchemaCommand command, CancellationToken cancellationToken = default)
    {
        var client = PrepareClient(command);
        // Only Id and CompanyId are sent.
        var request = new DeleteTileSchemaRequest
        {
            Id = command.Id,
            CompanyId = command.CompanyId
        };

        var response = await client.DeleteTileSchemaAsync(request, cancellationToken: cancellationToken);

        return (response.Status, response.Message);
    }
}
