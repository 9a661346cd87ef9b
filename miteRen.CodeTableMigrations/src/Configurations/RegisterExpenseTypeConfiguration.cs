/*
 * Maps RegisterExpenseType for Entity Framework Core. Configure adds a unique index on Id and a
 * non-unique index on Name. ApplyConfiguration runs Configure on the given builder and then maps
 * the table, so callers that need a custom table name or migration exclusion use the static
 * method.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;

public class RegisterExpenseTypeConfiguration : IEntityTypeConfiguration<RegisterExpenseType>
{
    public void Configure(EntityTypeBuilder<RegisterExpenseType> builder)
    {
        // INDEXES
        builder.HasIndex(i => i.Id)
               .IsUnique();

        builder.HasIndex(i => i.Name);
    }

    /// <summary>
    /// Sets custom table name and applies the configuration.
    /// </summary>
    public static void ApplyConfiguration(
        EntityTypeBuilder<RegisterExpenseType> builder,
        string? tableName = null,
        bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new RegisterExpenseTypeConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "RegisterExpenseType", b =>
        {
            // An explicit excludeFromMigrations wins, and enableCodeTableAlias decides only when
            // it is null; e.g. (null, true) excludes the table, while (false, true) keeps it in
            // migrations.
            b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias);
        });
    }
}
