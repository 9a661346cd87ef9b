/*
 * Indexes InvoicePayment by PaymentMethod and ties each payment to its Invoice through InvoiceId,
 * matching the InvoicePayments relationship that InvoiceConfiguration also declares.
 */
using miteRen.Common.Enumerations;
using miteRen.Core.Domain.Client.Entities.Invoice;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class InvoicePaymentConfiguration : IEntityTypeConfiguration<InvoicePayment>
    {
        public void Configure(EntityTypeBuilder<InvoicePayment> builder)
        {
            // The index is non-unique, so many payments can share one method while queries by
            // method still avoid scanning every row.
            builder.HasIndex(i => i.PaymentMethod);

            builder.HasOne(s => s.Invoice)
                .WithMany(c => c.InvoicePayments)
                .HasForeignKey(s => s.InvoiceId);
        }
        public static void ApplyConfiguration(EntityTypeBuilder<InvoicePayment> builder)
        {
            new InvoicePaymentConfiguration().Configure(builder);
        }
    }
}
