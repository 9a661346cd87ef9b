/*
 * Sets up the EF Core model for DeliveryNote: single-column indexes on its lookup fields, one
 * composite index, an integer-stored status, and the one-to-many link to its items.
 */
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class DeliveryNoteConfiguration : IEntityTypeConfiguration<DeliveryNote>
    {
        public void Configure(EntityTypeBuilder<DeliveryNote> builder)
        {
            builder.HasIndex(i => i.Year);
            builder.HasIndex(i => i.DeliveryNoteNumber);
            builder.HasIndex(i => i.BusinessPremiseId);
            builder.HasIndex(i => i.ElectronicDeviceId);
            builder.HasIndex(i => i.DeliveryNoteDate);
            builder.HasIndex(i => i.DocumentStatus);
            builder.HasIndex(i => i.CustomerTempId);
            // Column order matters here: this index also serves filters on DocumentStatus alone or
            // on DocumentStatus with BusinessPremiseId, but not filters on the device column
            // alone.
            builder.HasIndex(i => new { i.DocumentStatus, i.BusinessPremiseId, i.ElectronicDeviceId });

            // Persists the status as its integer value, so renumbering the enum members would
            // change what existing rows mean.
            builder.Property(e => e.DocumentStatus)
                .HasConversion<int>();

            // DeliveryNoteItemConfiguration declares this same relationship from the item side,
            // and both declarations must name DeliveryNoteId as the key.
            builder.HasMany(s => s.DeliveryNoteItems)
                .WithOne(c => c.DeliveryNote)
                .HasForeignKey(s => s.DeliveryNoteId);
        }
        public static void ApplyConfiguration(EntityTypeBuilder<DeliveryNote> builder)
        {
            new DeliveryNoteConfiguration().Configure(builder);
        }
    }
}
