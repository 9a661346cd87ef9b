/*
 * Leaves the PosHardware entity on Entity Framework Core's conventional mapping, since Configure
 * adds nothing and the static helper only routes a builder to it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class PosHardwareConfiguration : IEntityTypeConfiguration<PosHardware>
    {
        public void Configure(EntityTypeBuilder<PosHardware> builder)
        {
        }

        public static void ApplyConfiguration(EntityTypeBuilder<PosHardware> builder)
        {
            new PosHardwareConfiguration().Configure(builder);
        }
    }
}
