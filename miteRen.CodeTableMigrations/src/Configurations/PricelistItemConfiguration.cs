/*
 * Maps PriceListItem with separate indexes on ItemCode and PriceListId; ApplyConfiguration runs
 * Configure and then maps the table, defaulting to "PriceListItem".
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class PricelistItemConfiguration : IEntityTypeConfiguration<PriceListItem>
{
    public void Configure(EntityTypeBuilder<PriceListItem> builder)
    {
        // Two single-column indexes rather than one composite, so each supports filtering on its
        // column alone; neither is unique.
        builder.HasIndex(i => i.ItemCode);
        builder.HasIndex(i => i.PriceListId);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<PriceListItem> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new PricelistItemConfiguration().Configure(builder);
        // Exclusion follows excludeFromMigrations, or enableCodeTableAlias when it is null.
        builder.ToTable(tableName ?? "PriceListItem", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
