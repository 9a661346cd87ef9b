/*
 * Maps SerialNumber for Entity Framework Core with a unique Id index, a lookup index on ItemCode
 * and an optional link to LegalPerson. ApplyConfiguration applies these rules and then sets the
 * table name, SerialNumber by default, and whether migrations skip the table.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;

public class SerialNumberConfiguration : IEntityTypeConfiguration<SerialNumber>
{
    public void Configure(EntityTypeBuilder<SerialNumber> builder)
    {
        // INDEXES
        builder.HasIndex(i => i.Id)
               .IsUnique();

        builder.HasIndex(i => i.ItemCode);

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
        EntityTypeBuilder<SerialNumber> builder,
        string? tableName = null,
        bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new SerialNumberConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "SerialNumber", b =>
        {
            b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias);
        });
    }
}
