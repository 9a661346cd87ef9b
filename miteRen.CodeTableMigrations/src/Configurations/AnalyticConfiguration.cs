/*
 * Adds a unique index on Analytic.Id, so inserting two rows with the same Id fails in the
 * database. The entity maps to the Analytic table unless tableName overrides it.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class AnalyticConfiguration : IEntityTypeConfiguration<Analytic>
{
    public void Configure(EntityTypeBuilder<Analytic> builder)
    {
        // Index
        builder.HasIndex(i => i.Id)
            .IsUnique(true);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<Analytic> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        // A fresh instance is needed because Configure is an instance method and this helper is
        // static.
        new AnalyticConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "Analytic", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
