/*
 * Adds two indexes to the RegisterEntry mapping, usable directly or via the static helper on an
 * existing builder.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Persistence.App.Configurations
{
    public class RegisterEntryConfiguration : IEntityTypeConfiguration<RegisterEntry>
    {
        public void Configure(EntityTypeBuilder<RegisterEntry> builder)
        {
            // Year, Number and Type together must be unique, so the same number can recur across
            // years or types.
            builder.HasIndex(i => new { i.Year, i.Number, i.Type })
                .IsUnique();

            builder.HasIndex(i => i.Date);
        }

        public static void ApplyConfiguration(EntityTypeBuilder<RegisterEntry> builder)
        {
            new RegisterEntryConfiguration().Configure(builder);
        }
    }
}
