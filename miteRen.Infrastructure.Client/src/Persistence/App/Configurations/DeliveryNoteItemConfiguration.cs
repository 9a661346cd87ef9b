/*
 * Maps DeliveryNoteItem for EF Core by indexing its lookup columns, tying each item to an optional
 * DeliveryNote, and linking items to a compound item through CompoundId.
 */
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class DeliveryNoteItemConfiguration : IEntityTypeConfiguration<DeliveryNoteItem>
    {
        public void Configure(EntityTypeBuilder<DeliveryNoteItem> builder)

        {
            builder.HasIndex(i => i.ConsecutiveNr);
            builder.HasIndex(i => i.ItemCode);
            builder.HasIndex(i => i.WarehouseId);

            // IsRequired(false) lets DeliveryNoteId hold null for items that have no note, while
            // Cascade still removes the linked items when their DeliveryNote is deleted.
            builder.HasOne(s => s.DeliveryNote)
                .WithMany(c => c.DeliveryNoteItems)
                .HasForeignKey(s => s.DeliveryNoteId)
                .IsRequired(false)
                .OnDelete(DeleteBehavior.Cascade);

            // Deleting a compound item also deletes the rows in its ComponentItems.
            builder.HasOne(s => s.CompoundItem)
                .WithMany(c => c.ComponentItems)
                .HasForeignKey(s => s.CompoundId)
                .OnDelete(DeleteBehavior.Cascade);
        }
        public static void ApplyConfiguration(EntityTypeBuilder<DeliveryNoteItem> builder)
        {
            new DeliveryNoteItemConfiguration().Configure(builder);
        }
    }
}
