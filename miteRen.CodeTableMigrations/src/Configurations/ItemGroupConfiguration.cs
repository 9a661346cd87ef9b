/*
 * Maps ItemGroup with a non-unique index on Id; ApplyConfiguration applies Configure before
 * mapping the table, which defaults to "ItemGroup".
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class ItemGroupConfiguration : IEntityTypeConfiguration<ItemGroup>
{
    public void Configure(EntityTypeBuilder<ItemGroup> builder)
    {
        builder.HasIndex(i => i.Id);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<ItemGroup> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new ItemGroupConfiguration().Configure(builder);
        // Passing excludeFromMigrations as false keeps the table in migrations even when
        // enableCodeTableAlias is true; null defers to that flag.
        builder.ToTable(tableName ?? "ItemGroup", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
