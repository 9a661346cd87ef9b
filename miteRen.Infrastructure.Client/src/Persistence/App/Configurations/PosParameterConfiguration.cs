/*
 * Keeps PosParameter on Entity Framework Core's default conventions, since Configure sets no
 * rules; ApplyConfiguration lets callers run it on a supplied builder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class PosParameterConfiguration : IEntityTypeConfiguration<PosParameter>
    {
        public void Configure(EntityTypeBuilder<PosParameter> builder)
        {
        }

        public static void ApplyConfiguration(EntityTypeBuilder<PosParameter> builder)
        {
            new PosParameterConfiguration().Configure(builder);
        }
    }
}
