/*
 * Maps LegalPersonDiscountGroup with an index on Id; ApplyConfiguration applies that and then maps
 * the table, by default "LegalPersonDiscountGroup".
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class LegalPersonDiscountGroupConfiguration : IEntityTypeConfiguration<LegalPersonDiscountGroup>
{
    public void Configure(EntityTypeBuilder<LegalPersonDiscountGroup> builder)
    {
        // HasIndex without IsUnique, so this index by itself does not reject repeated Id values.
        builder.HasIndex(i => i.Id);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<LegalPersonDiscountGroup> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new LegalPersonDiscountGroupConfiguration().Configure(builder);
        // With excludeFromMigrations null and enableCodeTableAlias false, the table stays in
        // migrations.
        builder.ToTable(tableName ?? "LegalPersonDiscountGroup", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
