/*
 * Registers each DeliveryNotePrintCopy as a dependent of one DeliveryNote through DeliveryNoteId,
 * reachable from the note's DeliveryNotePrintCopies collection.
 */
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class DeliveryNotePrintCopyConfiguration : IEntityTypeConfiguration<DeliveryNotePrintCopy>
    {
        public void Configure(EntityTypeBuilder<DeliveryNotePrintCopy> builder)
        {
            builder.HasOne(s => s.DeliveryNote)
                .WithMany(c => c.DeliveryNotePrintCopies)
                .HasForeignKey(s => s.DeliveryNoteId);
        }
        /// <summary>
        /// Creates a short-lived instance and runs Configure on it, so code that holds only an
        /// EntityTypeBuilder can apply this mapping without constructing the class itself.
        /// </summary>
        public static void ApplyConfiguration(EntityTypeBuilder<DeliveryNotePrintCopy> builder)
        {
            new DeliveryNotePrintCopyConfiguration().Configure(builder);
        }
    }
}
