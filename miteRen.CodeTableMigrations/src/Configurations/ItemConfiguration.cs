/*
 * Maps the Item entity for Entity Framework Core, with lookup indexes on SearchName and Barcode
 * and two optional many-to-one links, to ItemGroup through Group and to ItemVat through VATRateId.
 * The static ApplyConfiguration runs Configure and then maps the table.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class ItemConfiguration : IEntityTypeConfiguration<Item>
{
    public void Configure(EntityTypeBuilder<Item> builder)
    {
        builder.HasIndex(i => i.SearchName);
        builder.HasIndex(i => i.Barcode);

        //Item group
        builder.HasOne(o => o.ItemGroup)
            .WithMany()
            .HasForeignKey(o => o.Group)
            .OnDelete(deleteBehavior: DeleteBehavior.NoAction)
            .IsRequired(required: false);

        // Item vat
        builder.HasOne(o => o.ItemVat)
            .WithMany()
            .HasForeignKey(o => o.VATRateId)
            .OnDelete(deleteBehavior: DeleteBehavior.NoAction)
            .IsRequired(required: false);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<Item> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new ItemConfiguration().Configure(builder);
        // An explicit excludeFromMigrations wins; when it is null, enableCodeTableAlias decides,
        // so (null, true) leaves the table out of migrations and (false, true) keeps it in.
        builder.ToTable(tableName ?? "Item", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
