/*
 * Maps VatItem for Entity Framework Core, but Configure adds no rules, so the entity keeps its
 * conventions. ApplyConfiguration only sets the table name, VatItem by default, and the migration
 * exclusion flag.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;

public class VatItemConfiguration : IEntityTypeConfiguration<VatItem>
{
    public void Configure(EntityTypeBuilder<VatItem> builder)
    {
    }

    /// <summary>
    /// Sets custom table name and applies the configuration.
    /// </summary>
    public static void ApplyConfiguration(
        EntityTypeBuilder<VatItem> builder,
        string? tableName = null,
        bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new VatItemConfiguration().Configure(builder);

        // A null tableName falls back to the VatItem literal.
        builder.ToTable(tableName ?? "VatItem", b =>
        {
            b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias);
        });
    }
}
