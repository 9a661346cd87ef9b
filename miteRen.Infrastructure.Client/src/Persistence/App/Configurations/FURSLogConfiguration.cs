/*
 * Links each FURSLog row to an Invoice through InvoiceId and exposes those rows through the
 * Invoice.FURSLogs collection.
 */
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client;
using miteRen.Core.Domain.Client.Entities.Invoice;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class FURSLogConfiguration : IEntityTypeConfiguration<FURSLog>
    {
        public void Configure(EntityTypeBuilder<FURSLog> builder)
        {
            // IsRequired(false) makes InvoiceId optional, so a log entry can be stored with no
            // invoice attached; the relationship is then treated as optional when the database
            // schema is built.
            builder.HasOne(s => s.Invoice)
                .WithMany(c => c.FURSLogs)
                .HasForeignKey(s => s.InvoiceId)
                .IsRequired(false);
        }
        public static void ApplyConfiguration(EntityTypeBuilder<FURSLog> builder)
        {
            new FURSLogConfiguration().Configure(builder);
        }
    }
}
