/*
 * Maps LegalPerson with an optional link to its type through TypeId and indexes on VatNumber and
 * LoyalityCardNumber; ApplyConfiguration runs Configure, then names the table "LegalPerson" unless
 * given another name.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class LegalPersonConfiguration : IEntityTypeConfiguration<LegalPerson>
{
    public void Configure(EntityTypeBuilder<LegalPerson> builder)
    {
        // Cascade delete: removing a type also removes the legal persons that point to it, unlike
        // the NoAction links on Item; the foreign key stays nullable, so a person may have no
        // type.
        builder.HasOne(o => o.Type)
            .WithMany()
            .HasForeignKey(o => o.TypeId)
            .OnDelete(deleteBehavior: DeleteBehavior.Cascade)
            .IsRequired(required: false);

        builder.HasIndex(i => i.VatNumber);
        builder.HasIndex(i => i.LoyalityCardNumber);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<LegalPerson> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new LegalPersonConfiguration().Configure(builder);
        // Exclusion falls back to enableCodeTableAlias only when excludeFromMigrations is null.
        builder.ToTable(tableName ?? "LegalPerson", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
