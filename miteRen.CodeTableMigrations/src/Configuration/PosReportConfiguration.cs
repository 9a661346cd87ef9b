/*
 * Maps the PosReport entity to a table with no rules beyond EF Core conventions, since Configure
 * is empty.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configuration;

public class PosReportConfiguration : IEntityTypeConfiguration<PosReport>
{
    public void Configure(EntityTypeBuilder<PosReport> builder)
    {
    }
    
    public static void ApplyConfiguration(EntityTypeBuilder<PosReport> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new PosReportConfiguration().Configure(builder);

        // With no tableName the table is PosReport. An explicit excludeFromMigrations wins over
        // enableCodeTableAlias: for example, false with the alias flag true still lets migrations
        // create the table.
        builder.ToTable(tableName ?? "PosReport", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
