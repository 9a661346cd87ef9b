/*
 * Configures the Entity Framework Core mapping for invoice terminal log rows, either through model
 * configuration discovery or through the static helper on a given builder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities.Invoice;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class InvoiceSIXPaymentsPosTerminalLogConfiguration : IEntityTypeConfiguration<InvoiceSIXPaymentsPosTerminalLog>
    {
        public void Configure(EntityTypeBuilder<InvoiceSIXPaymentsPosTerminalLog> builder)
        {
            // Each log belongs to one invoice via InvoiceId, and the invoice lists its logs as a
            // collection.
            builder.HasOne(s => s.Invoice)
                .WithMany(c => c.InvoiceSIXPaymentsPosTerminalLogs)
                .HasForeignKey(s => s.InvoiceId);
        }

        public static void ApplyConfiguration(EntityTypeBuilder<InvoiceSIXPaymentsPosTerminalLog> builder)
        {
            new InvoiceSIXPaymentsPosTerminalLogConfiguration().Configure(builder);
        }
    }
}
