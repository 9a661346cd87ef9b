/*
 * Declares that each InvoiceLannezoPosTerminalLog belongs to one Invoice through InvoiceId and is
 * listed in Invoice.InvoiceLannezoPosTerminalLogs.
 */
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client;
using miteRen.Core.Domain.Client.Entities.Invoice;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class InvoiceLannezoPosTerminalLogConfiguration : IEntityTypeConfiguration<InvoiceLannezoPosTerminalLog>
    {
        public void Configure(EntityTypeBuilder<InvoiceLannezoPosTerminalLog> builder)
        {
            // No IsRequired or OnDelete call is made here, so whether InvoiceId is required and
            // how deletes propagate follow from EF Core conventions and the property's
            // nullability.
            builder.HasOne(s => s.Invoice)
                .WithMany(c => c.InvoiceLannezoPosTerminalLogs)
                .HasForeignKey(s => s.InvoiceId);
        }
        public static void ApplyConfiguration(EntityTypeBuilder<InvoiceLannezoPosTerminalLog> builder)
        {
            new InvoiceLannezoPosTerminalLogConfiguration().Configure(builder);
        }
    }
}
