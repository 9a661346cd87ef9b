/*
 * Maps the Parameter entity to its table. Configure adds nothing, so EF Core conventions alone
 * shape the columns, and ApplyConfiguration sets the table name and whether migrations manage the
 * table.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configuration;

public class ParameterConfiguration : IEntityTypeConfiguration<Parameter>
{
    public void Configure(EntityTypeBuilder<Parameter> builder)
    {
    }
    
    public static void ApplyConfiguration(EntityTypeBuilder<Parameter> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new ParameterConfiguration().Configure(builder);

        // A null excludeFromMigrations falls back to enableCodeTableAlias, so passing only
        // enableCodeTableAlias true keeps the Parameter table out of migrations.
        builder.ToTable(tableName ?? "Parameter", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
