/*
 * Maps the PriceList entity with a non-unique index on Id; ApplyConfiguration runs Configure and
 * then maps the table, defaulting to "PriceList".
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class PricelistConfiguration : IEntityTypeConfiguration<PriceList>
{
    public void Configure(EntityTypeBuilder<PriceList> builder)
    {
        builder.HasIndex(i => i.Id);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<PriceList> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new PricelistConfiguration().Configure(builder);
        // The default table name is "PriceList"; excludeFromMigrations, when given, overrides
        // enableCodeTableAlias.
        builder.ToTable(tableName ?? "PriceList", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
