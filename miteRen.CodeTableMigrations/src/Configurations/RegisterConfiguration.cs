/*
 * Maps Register with a unique index on Id and a lookup index on Name; ApplyConfiguration runs
 * Configure and then maps the table, "Register" by default.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class RegisterConfiguration : IEntityTypeConfiguration<Register>
{
    public void Configure(EntityTypeBuilder<Register> builder)
    {
        // The unique Id index blocks duplicate Ids, while Name below may repeat.
        builder.HasIndex(i => i.Id).IsUnique();
        builder.HasIndex(i => i.Name);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<Register> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new RegisterConfiguration().Configure(builder);
        // A null excludeFromMigrations falls back to enableCodeTableAlias.
        builder.ToTable(tableName ?? "Register", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
