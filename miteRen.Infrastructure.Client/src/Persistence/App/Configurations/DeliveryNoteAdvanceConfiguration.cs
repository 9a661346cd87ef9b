/*
 * Configures how delivery-note advances are stored with Entity Framework Core. PosDbContext calls
 * the static helper while building its model, and the helper runs Configure on the builder passed
 * in.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;


namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class DeliveryNoteAdvanceConfiguration : IEntityTypeConfiguration<DeliveryNoteAdvance>
    {
        public void Configure(EntityTypeBuilder<DeliveryNoteAdvance> builder)
        {
            builder.HasIndex(i => i.AdvanceNumber);
            builder.HasIndex(i => i.AdvanceYear);

            // The foreign key may be null, yet deleting a delivery note removes its advances along
            // with it.
            builder.HasOne(s => s.DeliveryNote)
             .WithMany(c => c.DeliveryNoteAdvances)
             .HasForeignKey(s => s.DeliveryNoteId)
             .IsRequired(false)
             .OnDelete(DeleteBehavior.Cascade);
        }

        public static void ApplyConfiguration(EntityTypeBuilder<DeliveryNoteAdvance> builder)
        {
            new DeliveryNoteAdvanceConfiguration().Configure(builder);
        }
    }
}
