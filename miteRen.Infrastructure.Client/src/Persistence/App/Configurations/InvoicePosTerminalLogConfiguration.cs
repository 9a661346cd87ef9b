/*
 * Maps InvoicePosTerminalLog, referred to here by its full namespace, to an Invoice through
 * InvoiceId.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class InvoicePosTerminalLogConfiguration : IEntityTypeConfiguration<miteRen.Core.Domain.Client.Entities.Invoice.InvoicePosTerminalLog>
    {
        public void Configure(EntityTypeBuilder<miteRen.Core.Domain.Client.Entities.Invoice.InvoicePosTerminalLog> builder)
        {
            // The inverse navigation on Invoice is InvoiceBankartPosTerminalLogs, so that
            // collection, not one named after this type, holds these log rows; renaming either
            // side means updating both to keep them in step.
            builder.HasOne(s => s.Invoice)
                .WithMany(c => c.InvoiceBankartPosTerminalLogs)
                .HasForeignKey(s => s.InvoiceId);
        }
        public static void ApplyConfiguration(EntityTypeBuilder<miteRen.Core.Domain.Client.Entities.Invoice.InvoicePosTerminalLog> builder)
        {
            new InvoicePosTerminalLogConfiguration().Configure(builder);
        }
    }
}
