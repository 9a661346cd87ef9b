/*
 * Configures EANCodeConfig with a unique Id, a searchable but non-unique Name and a unique Prefix,
 * so no two rows may carry the same prefix, then maps the entity to a table.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class EANCodeConfigConfiguration : IEntityTypeConfiguration<EANCodeConfig>
{
    public void Configure(EntityTypeBuilder<EANCodeConfig> builder)
    {
        // Index
        builder.HasIndex(i => i.Id)
            .IsUnique(true);
        builder.HasIndex(i => i.Name);
        // Uniqueness applies to Prefix alone, so rows may share a Name, but an insert that reuses
        // an existing Prefix fails.
        builder.HasIndex(i => i.Prefix)
            .IsUnique(true);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<EANCodeConfig> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new EANCodeConfigConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "EANCodeConfig", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
