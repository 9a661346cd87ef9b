/*
 * Adds an ordinary, non-unique index on Discount2.Id and maps the entity to a table, by default
 * Discount2.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class Discount2Configuration : IEntityTypeConfiguration<Discount2>
{
    public void Configure(EntityTypeBuilder<Discount2> builder)
    {
        // Index
        builder.HasIndex(i => i.Id);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<Discount2> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        // Configure runs first on the same builder, so the index and the table mapping end up on
        // one entity type.
        new Discount2Configuration().Configure(builder);

        builder.ToTable(tableName ?? "Discount2", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
