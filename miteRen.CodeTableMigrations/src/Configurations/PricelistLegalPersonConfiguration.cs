/*
 * Maps PriceListLegalPerson with a non-unique index on LegalPersonId; ApplyConfiguration runs
 * Configure and then maps the table, "PriceListLegalPerson" unless another name is passed.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class PricelistLegalPersonConfiguration : IEntityTypeConfiguration<PriceListLegalPerson>
{
    public void Configure(EntityTypeBuilder<PriceListLegalPerson> builder)
    {
        // Not unique, so one legal person may appear in several rows.
        builder.HasIndex(i => i.LegalPersonId);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<PriceListLegalPerson> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new PricelistLegalPersonConfiguration().Configure(builder);
        // A non-null tableName replaces the default; excludeFromMigrations, when set, overrides
        // enableCodeTableAlias.
        builder.ToTable(tableName ?? "PriceListLegalPerson", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
