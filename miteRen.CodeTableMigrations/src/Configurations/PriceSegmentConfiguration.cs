/*
 * Maps PriceSegment with a non-unique index on Id; ApplyConfiguration runs Configure and then maps
 * the table, named "PriceSegment" unless tableName is given.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class PriceSegmentConfiguration : IEntityTypeConfiguration<PriceSegment>
{
    public void Configure(EntityTypeBuilder<PriceSegment> builder)
    {
        builder.HasIndex(i => i.Id);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<PriceSegment> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new PriceSegmentConfiguration().Configure(builder);
        // Both arguments null or false keep the table in migrations; enableCodeTableAlias true
        // excludes it unless excludeFromMigrations is false.
        builder.ToTable(tableName ?? "PriceSegment", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
