/*
 * Keeps any two Cashier rows from sharing a Pin or an Rfid value through unique indexes. The
 * entity then maps to a table whose name and migration exclusion the caller can override.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class CashierConfiguration : IEntityTypeConfiguration<Cashier>
{
    public void Configure(EntityTypeBuilder<Cashier> builder)
    {
        // Index
        builder.HasIndex(i => i.Pin)
            .IsUnique(true);
        // This is a separate index, so uniqueness holds for each column on its own, not for the
        // Pin and Rfid pair.
        builder.HasIndex(i => i.Rfid)
            .IsUnique(true);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<Cashier> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new CashierConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "Cashier", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
