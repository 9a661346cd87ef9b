/*
 * Maps OrderBook with a unique index on Id; ApplyConfiguration runs Configure and then maps the
 * table, defaulting to "OrderBook".
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configurations;

public class OrderBookConfiguration : IEntityTypeConfiguration<OrderBook>
{
    public void Configure(EntityTypeBuilder<OrderBook> builder)
    {
        // IsUnique makes the database reject a second row with the same Id.
        builder.HasIndex(i => i.Id).IsUnique();
    }

    public static void ApplyConfiguration(EntityTypeBuilder<OrderBook> builder, string? tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
    {
        new OrderBookConfiguration().Configure(builder);
        // A non-null tableName replaces "OrderBook"; exclusion uses excludeFromMigrations, or
        // enableCodeTableAlias when that is null.
        builder.ToTable(tableName ?? "OrderBook", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
    }
}
