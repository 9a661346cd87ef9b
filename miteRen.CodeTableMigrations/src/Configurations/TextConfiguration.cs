/*
 * Maps Text for Entity Framework Core with only a unique index on Id. ApplyConfiguration applies
 * that index and then maps the table, named Text unless a tableName is passed.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;

public class TextConfiguration : IEntityTypeConfiguration<Text>
{
    public void Configure(EntityTypeBuilder<Text> builder)
    {
        // INDEXES
        builder.HasIndex(i => i.Id)
               .IsUnique();
    }

    /// <summary>
    /// Sets custom table name and applies the configuration.
    /// </summary>
    public static void ApplyConfiguration(
        EntityTypeBuilder<Text> builder,
        string? tableName = null,
        bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new TextConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "Text", b =>
        {
            // Migration exclusion falls back to enableCodeTableAlias only when
            // excludeFromMigrations is null.
            b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias);
        });
    }
}
