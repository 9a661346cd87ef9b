/*
 * Maps InvoiceItem with indexes on ConsecutiveNr, ItemCode and WarehouseId, an optional cascading
 * link to Invoice, and a cascading link from component items to their compound item.
 */
using miteRen.Core.Domain.Client.Entities.Invoice;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class InvoiceItemConfiguration : IEntityTypeConfiguration<InvoiceItem>
    {
        public void Configure(EntityTypeBuilder<InvoiceItem> builder)
        {
            builder.HasIndex(i => i.ConsecutiveNr);
            builder.HasIndex(i => i.ItemCode);
            builder.HasIndex(i => i.WarehouseId);

            // InvoiceId may be null for items outside any invoice; when an Invoice is deleted, the
            // delete cascades to the items that reference it.
            builder.HasOne(s => s.Invoice)
                .WithMany(c => c.InvoiceItems)
                .HasForeignKey(s => s.InvoiceId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Cascade);

            builder.HasOne(s => s.CompoundItem)
                .WithMany(c => c.ComponentItems)
                .HasForeignKey(s => s.CompoundId)
                .OnDelete(DeleteBehavior.Cascade);
        }
        public static void ApplyConfiguration(EntityTypeBuilder<InvoiceItem> builder)
        {
            new InvoiceItemConfiguration().Configure(builder);
        }
    }
}
