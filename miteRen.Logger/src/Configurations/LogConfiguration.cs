/*
 * Maps the Log entity to the Logs table for EF Core. ApplyConfiguration applies the same mapping
 * to a given builder without the caller creating a configuration.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Common.Entities;

namespace miteRen.Logger.Configurations;

/// <summary>
/// Maps Log to the "Logs" table.
/// </summary>
public class LogConfiguration : IEntityTypeConfiguration<Log>
{
    public void Configure(EntityTypeBuilder<Log> builder)
    {
        builder.ToTable("Logs");
    }

    public static void ApplyConfiguration(EntityTypeBuilder<Log> builder)
    {
        new LogConfiguration().Configure(builder);
    }
}
