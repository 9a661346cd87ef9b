/*
 * Adds three non-unique indexes to InvoiceChanges, on PaymentMethod, InvoiceId and Tag, to speed
 * lookups by those columns; no relationship is configured here.
 */
using miteRen.Core.Domain.Client.Entities.Invoice;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class InvoiceChangesConfiguration : IEntityTypeConfiguration<InvoiceChanges>
    {
        public void Configure(EntityTypeBuilder<InvoiceChanges> builder)
        {
            builder.HasIndex(i => i.PaymentMethod);
            // Indexing InvoiceId lets the rows for one invoice be found without scanning the whole
            // table.
            builder.HasIndex(s => s.InvoiceId);
            builder.HasIndex(s => s.Tag);
        }
        public static void ApplyConfiguration(EntityTypeBuilder<InvoiceChanges> builder)
        {
            new InvoiceChangesConfiguration().Configure(builder);
        }
    }
}
