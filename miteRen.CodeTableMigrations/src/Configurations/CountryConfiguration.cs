/*
 * Configures Country with a unique Id index and a non-unique Name index, so two countries may
 * share a name, then maps it to a table through ApplyConfiguration.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class CountryConfiguration : IEntityTypeConfiguration<Country>
{
    public void Configure(EntityTypeBuilder<Country> builder)
    {
        // Index
        builder.HasIndex(i => i.Id)
            .IsUnique(true);
        builder.HasIndex(i => i.Name);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<Country> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new CountryConfiguration().Configure(builder);

        // Excluding the table from migrations leaves its schema outside their control, while
        // queries still map to it.
        builder.ToTable(tableName ?? "Country", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
