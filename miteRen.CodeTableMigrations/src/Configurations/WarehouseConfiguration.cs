/*
 * Maps Warehouse for Entity Framework Core with a unique Id index. ApplyConfiguration runs
 * Configure on the given builder first, then names the table, Warehouse by default, and sets
 * whether migrations skip it.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;

public class WarehouseConfiguration : IEntityTypeConfiguration<Warehouse>
{
    public void Configure(EntityTypeBuilder<Warehouse> builder)
    {
        // INDEXES
        builder.HasIndex(i => i.Id)
               .IsUnique();
    }

    /// <summary>
    /// Sets custom table name and applies the configuration.
    /// </summary>
    public static void ApplyConfiguration(
        EntityTypeBuilder<Warehouse> builder,
        string? tableName = null,
        bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new WarehouseConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "Warehouse", b =>
        {
            // With both flags left at their defaults (null, false), the table stays in migrations.
            b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias);
        });
    }
}
