/*
 * Gives AccountingBookGroup a unique index on Id and maps it to a table. ApplyConfiguration runs
 * Configure on the caller's builder, then sets the table name and whether migrations manage that
 * table.
 */
using miteRen.Core.Domain.Client.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.CodeTableMigrations.Configurations;


public class AccountingBookGroupConfiguration : IEntityTypeConfiguration<AccountingBookGroup>
{
    public void Configure(EntityTypeBuilder<AccountingBookGroup> builder)
    {
        // Index
        builder.HasIndex(i => i.Id)
            .IsUnique(true);
    }

    public static void ApplyConfiguration(EntityTypeBuilder<AccountingBookGroup> builder, string? tableName = null, bool? excludeFromMigrations = default, bool enableCodeTableAlias = false)
    {
        new AccountingBookGroupConfiguration().Configure(builder);

        // When the table is excluded, EF Core keeps it in the model for queries, but migrations
        // neither create nor alter it.
        builder.ToTable(tableName ?? "AccountingBookGroup", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }

}
