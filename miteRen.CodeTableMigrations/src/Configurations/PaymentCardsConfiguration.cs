/*
 * Maps PaymentCards with a unique index on Id and a non-unique one on Name; ApplyConfiguration
 * runs Configure, then maps the table, "PaymentCards" by default.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class PaymentCardsConfiguration : IEntityTypeConfiguration<PaymentCards>
{
    public void Configure(EntityTypeBuilder<PaymentCards> builder)
    {
        // Only Id is unique; two cards may share a Name.
        builder.HasIndex(i => i.Id).IsUnique();
        builder.HasIndex(i => i.Name);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<PaymentCards> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new PaymentCardsConfiguration().Configure(builder);
        // Exclusion is excludeFromMigrations ?? enableCodeTableAlias, so (true, false) still
        // excludes the table.
        builder.ToTable(tableName ?? "PaymentCards", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
