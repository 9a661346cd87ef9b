/*
 * Maps PresetView with a non-unique index on Name; ApplyConfiguration runs Configure and then maps
 * the table, by default "PresetView".
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class PresetViewConfiguration : IEntityTypeConfiguration<PresetView>
{
    public void Configure(EntityTypeBuilder<PresetView> builder)
    {
        // Not unique, so two preset views may carry the same Name.
        builder.HasIndex(i => i.Name);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<PresetView> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new PresetViewConfiguration().Configure(builder);
        // An explicit excludeFromMigrations overrides enableCodeTableAlias; null lets the flag
        // decide.
        builder.ToTable(tableName ?? "PresetView", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
