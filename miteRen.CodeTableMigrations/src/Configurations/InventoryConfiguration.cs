/*
 * Configures Inventory with a non-unique Id index and an optional link to Item keyed by ItemCode,
 * then maps it to a table through ApplyConfiguration.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;

public class InventoryConfiguration : IEntityTypeConfiguration<Inventory>
{
    public void Configure(EntityTypeBuilder<Inventory> builder)
    {
        builder.HasIndex(i => i.Id);

        // Relationship to Item
        builder.HasOne(o => o.Item)
        .WithMany() // no navigation property on Item
        .HasForeignKey(o => o.ItemCode)
        .OnDelete(DeleteBehavior.NoAction)
        .IsRequired(false); // make nullable-friendly
    }

    public static void ApplyConfiguration(EntityTypeBuilder<Inventory> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new InventoryConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "Inventory", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
