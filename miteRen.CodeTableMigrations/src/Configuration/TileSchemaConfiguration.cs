/*
 * Makes Name and Schema required on TileSchema, so EF Core maps them as non-null columns.
 * ApplyConfiguration then puts the entity in a table named by the caller, or TileSchema by
 * default.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configuration;

public sealed class TileSchemaConfiguration : IEntityTypeConfiguration<TileSchema>
{
    public void Configure(EntityTypeBuilder<TileSchema> builder)
    {
        builder.Property(schema => schema.Name)
            .IsRequired();

        builder.Property(schema => schema.Schema)
            .IsRequired();
    }
    
    public static void ApplyConfiguration(EntityTypeBuilder<TileSchema> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        // Applies the required-property rules first, then the table mapping. The exclusion flag
        // resolves to excludeFromMigrations if it is given, and to enableCodeTableAlias otherwise.
        new TileSchemaConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "TileSchema", table => table.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
