/*
 * Gives CostUnit a unique index on Id and maps it to a table named by the caller, or CostUnit by
 * default.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class CostUnitConfiguration : IEntityTypeConfiguration<CostUnit>
{
    public void Configure(EntityTypeBuilder<CostUnit> builder)
    {
        // Index
        builder.HasIndex(i => i.Id)
            .IsUnique(true);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<CostUnit> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new CostUnitConfiguration().Configure(builder);

        // The exclusion argument is a nullable bool, so null means use enableCodeTableAlias, while
        // true or false overrides it.
        builder.ToTable(tableName ?? "CostUnit", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
