/*
 * Adds non-unique indexes on EANCode.Id and EANCode.Code, so several rows may hold the same code,
 * and maps the entity to the EANCode table by default.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class EANCodeConfiguration : IEntityTypeConfiguration<EANCode>
{
    public void Configure(EntityTypeBuilder<EANCode> builder)
    {
        // Indexes
        builder.HasIndex(i => i.Id);
        builder.HasIndex(i => i.Code);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<EANCode> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        // Both indexes are registered on the same builder before the table mapping is set.
        new EANCodeConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "EANCode", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
