/*
 * Maps LegalPersonType with separate non-unique indexes on Id and Name; ApplyConfiguration runs
 * Configure and then maps the table, "LegalPersonType" unless a name is given.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class LegalPersonTypeConfiguration : IEntityTypeConfiguration<LegalPersonType>
{
    public void Configure(EntityTypeBuilder<LegalPersonType> builder)
    {
        builder.HasIndex(i => i.Id);
        // Name gets its own index for lookups by name; since it is not unique, two types may share
        // a name.
        builder.HasIndex(i => i.Name);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<LegalPersonType> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new LegalPersonTypeConfiguration().Configure(builder);
        // A given tableName replaces the default; exclusion follows excludeFromMigrations, else
        // enableCodeTableAlias.
        builder.ToTable(tableName ?? "LegalPersonType", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
