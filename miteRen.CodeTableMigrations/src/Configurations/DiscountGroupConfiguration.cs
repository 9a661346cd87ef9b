/*
 * Adds a non-unique Id index to DiscountGroup and maps the entity to a table, whose name and
 * migration exclusion ApplyConfiguration decides.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class DiscountGroupConfiguration : IEntityTypeConfiguration<DiscountGroup>
{
    public void Configure(EntityTypeBuilder<DiscountGroup> builder)
    {
        // Index
        builder.HasIndex(i => i.Id);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<DiscountGroup> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new DiscountGroupConfiguration().Configure(builder);

        // For example, a given tableName with both flags left at their defaults yields that table,
        // included in migrations, because the null flag falls back to false.
        builder.ToTable(tableName ?? "DiscountGroup", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
