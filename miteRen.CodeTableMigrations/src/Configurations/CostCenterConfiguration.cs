/*
 * Puts a unique index on CostCenter.Id and maps the entity to a table. ApplyConfiguration hands
 * the caller's builder to Configure, which changes it in place before the table mapping is set.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class CostCenterConfiguration : IEntityTypeConfiguration<CostCenter>
{
    public void Configure(EntityTypeBuilder<CostCenter> builder)
    {
        // Index
        builder.HasIndex(i => i.Id)
            .IsUnique(true);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<CostCenter> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new CostCenterConfiguration().Configure(builder);

        // A null tableName picks CostCenter, and a null excludeFromMigrations defers to
        // enableCodeTableAlias.
        builder.ToTable(tableName ?? "CostCenter", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
