/*
 * Maps ItemDiscount with a non-unique index on Id; ApplyConfiguration runs Configure and then maps
 * the table, which defaults to "ItemDiscount".
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class ItemDiscountConfiguration : IEntityTypeConfiguration<ItemDiscount>
{
    public void Configure(EntityTypeBuilder<ItemDiscount> builder)
    {
        builder.HasIndex(i => i.Id);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<ItemDiscount> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new ItemDiscountConfiguration().Configure(builder);
        // When tableName is null the table is "ItemDiscount"; migration exclusion uses
        // excludeFromMigrations when it is set, else enableCodeTableAlias.
        builder.ToTable(tableName ?? "ItemDiscount", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
