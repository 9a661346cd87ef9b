/*
 * Maps PLUCode with indexes on ItemId and EANCode and a required many-to-one link to Item;
 * ApplyConfiguration runs Configure and then maps the table, "PLUCode" by default.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class PLUCodeConfiguration : IEntityTypeConfiguration<PLUCode>
{
    public void Configure(EntityTypeBuilder<PLUCode> builder)
    {
        // ItemId is indexed here and is also the required foreign key below, so each row must
        // reference an existing item; with NoAction, deleting an item that still has codes fails
        // the foreign key check.
        builder.HasIndex(i => i.ItemId);
        builder.HasIndex(i => i.EANCode);

        // Item
        builder.HasOne(o => o.Item)
            .WithMany()
            .HasForeignKey(o => o.ItemId)
            .OnDelete(deleteBehavior: DeleteBehavior.NoAction)
            .IsRequired(required: true);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<PLUCode> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new PLUCodeConfiguration().Configure(builder);
        // With tableName null the table is "PLUCode"; excludeFromMigrations, when set, overrides
        // enableCodeTableAlias.
        builder.ToTable(tableName ?? "PLUCode", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
