/*
 * Makes each InvoicePrintCopy a dependent of one Invoice through InvoiceId, the same link
 * InvoiceConfiguration sets from the principal side with InvoicePrintCopies.
 */
using miteRen.Core.Domain.Client.Entities.Invoice;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class InvoicePrintCopyConfiguration : IEntityTypeConfiguration<InvoicePrintCopy>
    {
        public void Configure(EntityTypeBuilder<InvoicePrintCopy> builder)
        {
            // Both declarations must agree on the navigation names and the key, or EF Core will
            // not merge them into a single relationship.
            builder.HasOne(s => s.Invoice)
                .WithMany(c => c.InvoicePrintCopies)
                .HasForeignKey(s => s.InvoiceId);
        }
        public static void ApplyConfiguration(EntityTypeBuilder<InvoicePrintCopy> builder)
        {
            new InvoicePrintCopyConfiguration().Configure(builder);
        }
    }
}
