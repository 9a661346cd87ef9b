/*
 * Maps ButtonSchema to an EF Core table; the static helper runs Configure, then sets the table
 * name and whether migrations skip it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.CodeTableMigrations.Configuration
{

    public class ButtonSchemaConfiguration : IEntityTypeConfiguration<ButtonSchema>
    {

        public void Configure(EntityTypeBuilder<ButtonSchema> builder)
        {

        }

        public static void ApplyConfiguration(EntityTypeBuilder<ButtonSchema> builder, string tableName = null, bool? excludeFromMigrations = null, bool enableCodeTableAlias = false)
        {
            new ButtonSchemaConfiguration().Configure(builder);
            // An explicit excludeFromMigrations wins; when it is null, enableCodeTableAlias
            // decides, so (null, true) excludes the table.
            builder.ToTable(tableName ?? "ButtonSchema", b => b.ExcludeFromMigrations(excludeFromMigrations ?? enableCodeTableAlias));
        }
    }
}
