/*
 * Contract for reading one or all tile schemas through query objects. It also saves a whole schema
 * locally and deletes a local schema by its id.
 */
namespace miteRen.Core.Application.Client.Features.TileSchemas;

public interface ITileSchemaService
{
    Task<TileSchemaDto> GetSchema(GetTileSchemaQuery query, CancellationToken cancellationToken = default);
    Task<List<TileSchemaDto>> GetSchemas(GetTileSchemasQuery query, CancellationToken cancellationToken = default);
    Task SaveLocal(TileSchemaDto schema, CancellationToken cancellationToken = default);
    Task DeleteLocal(string id, CancellationToken cancellationToken = default);
}
