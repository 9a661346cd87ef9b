/*
 * Maps Shop for Entity Framework Core, making a shop unique only together with its legal person.
 * ApplyConfiguration applies these rules and then chooses the table name and migration exclusion
 * the same way as the other code-table configurations.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;

public class ShopConfiguration : IEntityTypeConfiguration<Shop>
{
    public void Configure(EntityTypeBuilder<Shop> builder)
    {
        // INDEXES
        builder.HasIndex(i => new { i.ShopId, i.LegalPersonId })
               .IsUnique();

        builder.HasIndex(i => i.LegalPersonId);

        // RELATIONSHIPS
        builder.HasOne(o => o.LegalPerson)
               .WithMany()
               .HasForeignKey(o => o.LegalPersonId)
               .OnDelete(DeleteBehavior.NoAction)
               .IsRequired(false);
    }

    /// <summary>
    /// Sets custom table name and applies the configuration.
    /// </summary>
    public static void ApplyConfiguration(
        EntityTypeBuilder<Shop> builder,
        string? tableName = null,
        bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new ShopConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "Shop", b =>
        {
            b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias);
        });
    }
}
