// Stand-in for the back end's tile schemas (TileSchemasRpc): keeps the schemas the devices save.
using Google.Protobuf;
using Grpc.Core;
using miteRen.gRPC.Protos;

namespace Backend.Services;

/// <summary>
/// Saving replaces any stored schema that has the request's Id, whatever its company, while
/// deleting needs both Id and CompanyId to match.
/// </summary>
public sealed class TileSchemasService(Store store) : TileSchemasRpc.TileSchemasRpcBase
{
    public override Task<TileSchemaResponse> SaveTileSchema(TileSchemaRequest request, ServerCallContext context)
    {
        store.Change(d =>
        {
            d.TileSchemas.RemoveAll(s => TileSchemaRequest.Parser.ParseJson(s).Id == request.Id);
            d.TileSchemas.Add(JsonFormatter.Default.Format(request));
            return true;
        });
        return Task.FromResult(new TileSchemaResponse { Status = true });
    }

    public override Task<TileSchemaResponse> DeleteTileSchema(DeleteTileSchemaRequest request, ServerCallContext context)
    {
        var removed = store.Change(d => d.TileSchemas.RemoveAll(s =>
        {
            var schema = TileSchemaRequest.Parser.ParseJson(s);
            return schema.Id == request.Id && schema.CompanyId == request.CompanyId;
        }));
        return Task.FromResult(removed > 0
            ? new TileSchemaResponse { Status = true }
            : new TileSchemaResponse { Status = false, Message = "Tile schema not found." });
    }
}
