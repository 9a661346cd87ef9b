/*
 * Configures the Invoice entity with many single and composite indexes for status, location and
 * date queries, integer storage for three properties, and one-to-many links to items, payments and
 * print copies, each also declared from that child's own configuration.
 */
using miteRen.Common.Enumerations;
using miteRen.Core.Domain.Client.Entities.Invoice;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class InvoiceConfiguration : IEntityTypeConfiguration<Invoice>
    {
        public void Configure(EntityTypeBuilder<Invoice> builder)
        {
            builder.HasIndex(i => i.Year);
            builder.HasIndex(i => i.InvoiceNumber);
            builder.HasIndex(i => i.BusinessPremiseId);
            builder.HasIndex(i => i.ElectronicDeviceId);
            builder.HasIndex(i => i.IssueDateTime);
            builder.HasIndex(i => i.EOR);
            builder.HasIndex(i => i.DocumentStatus);
            builder.HasIndex(i => i.RefInvoiceStorage);
            builder.HasIndex(i => i.VoidStatus);
            builder.HasIndex(i => i.CustomerTempId);
            // Each composite index serves queries that filter on its leading columns in order;
            // this one starts with DocumentStatus, while the next one fits filters on premise,
            // device and status, optionally narrowed by CustomerId.
            builder.HasIndex(i => new { i.DocumentStatus, i.BusinessPremiseId, i.ElectronicDeviceId });
            builder.HasIndex(i => new { i.BusinessPremiseId, i.ElectronicDeviceId, i.DocumentStatus, i.CustomerId });
            builder.HasIndex(i => new { i.BusinessPremiseId, i.ElectronicDeviceId, i.DocumentStatus, i.Year });
            // Supports lookups of invoices by document status combined with SynchronizationStatus.
            builder.HasIndex(i => new { i.DocumentStatus, i.SynchronizationStatus });

            // These three conversions store the values as integers; if they are enums, changing
            // the numbering of their members would change the meaning of existing rows.
            builder.Property(e => e.DocumentStatus)
                .HasConversion<int>();

            builder.Property(e => e.VoidStatus)
                .HasConversion<int>();

            builder.Property(e => e.RefInvoiceStorage)
                .HasConversion<int>();

            builder.HasMany(s => s.InvoiceItems)
                .WithOne(c => c.Invoice)
                .HasForeignKey(s => s.InvoiceId);

            builder.HasMany(s => s.InvoicePayments)
                .WithOne(c => c.Invoice)
                .HasForeignKey(s => s.InvoiceId);

            builder.HasMany(s => s.InvoicePrintCopies)
                .WithOne(c => c.Invoice)
                .HasForeignKey(s => s.InvoiceId);
        }
        public static void ApplyConfiguration(EntityTypeBuilder<Invoice> builder)
        {
            new InvoiceConfiguration().Configure(builder);
        }
    }
}
