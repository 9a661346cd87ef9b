/*
 * Configures Batch with a unique Id index, a plain lookup index on ItemCode and an optional link
 * to LegalPerson through LegalPersonId, then maps it to a table via ApplyConfiguration.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class BatchConfiguration : IEntityTypeConfiguration<Batch>
{
    public void Configure(EntityTypeBuilder<Batch> builder)
    {
        // Index
        builder.HasIndex(i => i.Id)
            .IsUnique(true);
        // The index is not unique, so many batches may share one ItemCode.
        builder.HasIndex(i => i.ItemCode);

        // Relationship to LegalPerson
        builder.HasOne(o => o.LegalPerson)
        .WithMany() // no navigation property on LegalPerson
        .HasForeignKey(o => o.LegalPersonId)
        .OnDelete(DeleteBehavior.NoAction)
        .IsRequired(false); // make nullable-friendly
    }

    public static void ApplyConfiguration(EntityTypeBuilder<Batch> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new BatchConfiguration().Configure(builder);

        builder.ToTable(tableName ?? "Batch", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
