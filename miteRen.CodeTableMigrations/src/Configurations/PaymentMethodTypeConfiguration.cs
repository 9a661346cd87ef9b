/*
 * Maps PaymentMethodType with a unique index on Id and a lookup index on Name; ApplyConfiguration
 * runs Configure and then maps the table, "PaymentMethodType" unless another name is passed.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class PaymentMethodTypeConfiguration : IEntityTypeConfiguration<PaymentMethodType>
{
    public void Configure(EntityTypeBuilder<PaymentMethodType> builder)
    {
        // A unique Id index means the database refuses a second row with an existing Id.
        builder.HasIndex(i => i.Id).IsUnique();
        // Name is indexed but not unique, so duplicate names are accepted.
        builder.HasIndex(i => i.Name);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<PaymentMethodType> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new PaymentMethodTypeConfiguration().Configure(builder);
        // A null excludeFromMigrations hands the choice to enableCodeTableAlias.
        builder.ToTable(tableName ?? "PaymentMethodType", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
