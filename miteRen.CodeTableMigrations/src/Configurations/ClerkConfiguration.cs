/*
 * Gives Clerk a unique index on Id and maps it to the Clerk table by default.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class ClerkConfiguration : IEntityTypeConfiguration<Clerk>
{
    public void Configure(EntityTypeBuilder<Clerk> builder)
    {
        // Index
        builder.HasIndex(i => i.Id)
            .IsUnique(true);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<Clerk> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new ClerkConfiguration().Configure(builder);

        // For example, tableName null, excludeFromMigrations null and enableCodeTableAlias false
        // yield the table Clerk, which migrations create and update.
        builder.ToTable(tableName ?? "Clerk", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
