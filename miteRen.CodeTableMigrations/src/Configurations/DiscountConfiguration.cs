/*
 * Indexes Discount by Id without a uniqueness rule and maps it to the Discount table unless
 * tableName names another.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class DiscountConfiguration : IEntityTypeConfiguration<Discount>
{
    public void Configure(EntityTypeBuilder<Discount> builder)
    {
        // Index
        builder.HasIndex(i => i.Id);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<Discount> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new DiscountConfiguration().Configure(builder);

        // Setting excludeFromMigrations true keeps the table out of migrations even when
        // enableCodeTableAlias is false.
        builder.ToTable(tableName ?? "Discount", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
