/*
 * Maps PostalNumber with a unique index on the Code and CountryCode pair plus a lookup index on
 * City; ApplyConfiguration runs Configure and then maps the table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class PostalNumberConfiguration : IEntityTypeConfiguration<PostalNumber>
{
    public void Configure(EntityTypeBuilder<PostalNumber> builder)
    {
        // Uniqueness covers the pair, not Code alone: ("1000", "SI") and ("1000", "AT") can both
        // exist, but a second ("1000", "SI") is rejected.
        builder.HasIndex(i => new { i.Code, i.CountryCode }).IsUnique();
        builder.HasIndex(i => i.City);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<PostalNumber> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new PostalNumberConfiguration().Configure(builder);
        builder.ToTable(tableName ?? "PostalNumber", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
