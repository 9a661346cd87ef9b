/*
 * Holds a tile schema's identity, name, active flag and definition; strings default to empty and
 * the definition to a new instance.
 */
using miteRen.Common.Models.TileSchemas;

namespace miteRen.Core.Application.Client.Features.TileSchemas;

public sealed class TileSchemaDto
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool Active { get; set; }
    public TileSchemaDefinition Definition { get; set; } = new();
}
