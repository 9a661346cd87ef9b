/*
 * Maps VatItemRate for EF Core: Configure adds a non-unique StartDate index and links each rate to
 * one VatItem through VatItemId, with VatRates as the collection side. ApplyConfiguration runs
 * Configure first, then sets the table name and whether migrations skip the table.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;

public class VatItemRateConfiguration : IEntityTypeConfiguration<VatItemRate>
{
    /// <summary>
    /// Delete behavior and required-ness of the VatItem link are left to EF Core conventions.
    /// </summary>
    public void Configure(EntityTypeBuilder<VatItemRate> builder)
    {
        // INDEXES
        builder.HasIndex(i => i.StartDate);

        // RELATIONSHIPS
        builder.HasOne(s => s.VatItem)
               .WithMany(c => c.VatRates)
               .HasForeignKey(s => s.VatItemId);
    }

    /// <summary>
    /// Sets custom table name and applies the configuration.
    /// </summary>
    public static void ApplyConfiguration(
        EntityTypeBuilder<VatItemRate> builder,
        string? tableName = null,
        bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new VatItemRateConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "VatItemRate", b =>
        {
            // An explicit excludeFromMigrations wins; when it is null, enableCodeTableAlias
            // decides, so (null, true) excludes the table.
            b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias);
        });
    }
}
