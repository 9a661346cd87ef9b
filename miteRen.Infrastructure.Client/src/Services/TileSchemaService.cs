/*
 * Local store for tile schemas that reads one or all schemas and upserts or deletes them by Id,
 * each call on its own short-lived context. The definition is kept in the Schema column as a
 * string. SaveLocal writes it with TileSchemaJson.Serialize and ToDto reads it back with
 * Deserialize, so the two must stay in step. Reads skip tracking, while writes load tracked
 * entities so SaveChangesAsync sees their edits.
 */
using System.Linq;
using Microsoft.EntityFrameworkCore;
using miteRen.Common.Models.TileSchemas;
using miteRen.Core.Application.Client.Features.TileSchemas;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Services;

public sealed class TileSchemaService(IPosDbContextFactory dbFactory) : ITileSchemaService
{
    public async Task<TileSchemaDto?> GetSchema(GetTileSchemaQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await dbFactory.CreateDbContextAsync(cancellationToken);
        var queryable = dbContext.TileSchema
            .AsNoTracking();

        // A null or empty Id adds no filter, so whichever schema the unordered query yields first
        // is returned. Null comes back only for an empty table or an unmatched Id.
        if (!string.IsNullOrEmpty(query.Id))
        {
            queryable = queryable.Where(schema => schema.Id == query.Id);
        }

        var schema = await queryable.FirstOrDefaultAsync(cancellationToken);

        return schema is null ? null : ToDto(schema);
    }

    public async Task<List<TileSchemaDto>> GetSchemas(GetTileSchemasQuery query, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await dbFactory.CreateDbContextAsync(cancellationToken);
        var schemas = await dbContext.TileSchema
            .AsNoTracking()
            .OrderBy(schema => schema.Name)
            .ToListAsync(cancellationToken);

        // Ordering by Name happens in the database, and ToDto with its JSON parsing runs in memory
        // on the fetched list.
        return schemas.Select(ToDto).ToList();
    }

    public async Task SaveLocal(TileSchemaDto schema, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await dbFactory.CreateDbContextAsync(cancellationToken);
        // If no row has this Id, a new entity is added and saved as an insert. Otherwise the
        // tracked row's fields are overwritten and saved as an update.
        var entity = await dbContext.TileSchema.FirstOrDefaultAsync(item => item.Id == schema.Id, cancellationToken);
        if (entity is null)
        {
            entity = new TileSchema
            {
                Id = schema.Id
            };
            dbContext.TileSchema.Add(entity);
        }

        entity.Name = schema.Name;
        entity.Active = schema.Active;
        entity.Schema = TileSchemaJson.Serialize(schema.Definition);

        await dbContext.SaveChangesAsync(cancellationToken);
    }

    public async Task DeleteLocal(string id, CancellationToken cancellationToken = default)
    {
        await using var dbContext = await dbFactory.CreateDbContextAsync(cancellationToken);
        var entity = await dbContext.TileSchema.FirstOrDefaultAsync(item => item.Id == id, cancellationToken);
        // An unknown Id is a silent no-op, so repeated deletes do not fail.
        if (entity is null)
        {
            return;
        }

        dbContext.TileSchema.Remove(entity);
        await dbContext.SaveChangesAsync(cancellationToken);
    }

    private static TileSchemaDto ToDto(TileSchema entity)
    {
        return new TileSchemaDto
        {
            Id = entity.Id,
            Name = entity.Name,
            Active = entity.Active,
            Definition = TileSchemaJson.Deserialize(entity.Schema)
        };
    }
}
