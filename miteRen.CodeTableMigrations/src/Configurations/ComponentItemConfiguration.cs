/*
 * Indexes ComponentItem by ComponentId and by CompoundId, and neither index is unique, so many
 * rows may share either value. ApplyConfiguration then maps the entity to its table.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class ComponentItemConfiguration : IEntityTypeConfiguration<ComponentItem>
{
    public void Configure(EntityTypeBuilder<ComponentItem> builder)
    {
        // Index
        builder.HasIndex(i => i.ComponentId);
        // These are two single-column indexes rather than one composite index, so a filter on
        // CompoundId alone can use its own index.
        builder.HasIndex(i => i.CompoundId);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<ComponentItem> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new ComponentItemConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "ComponentItem", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
