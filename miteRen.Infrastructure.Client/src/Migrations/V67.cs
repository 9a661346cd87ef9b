/*
 * Adds a nullable boolean IsAdvanceWholesale column to the InvoiceItems table of PosDbContext when
 * applied, and drops it again when rolled back.
 */
#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using miteRen.Infrastructure.Client.Persistence.App;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(PosDbContext))]
    [Migration("20260429065148_V67")]
    public partial class V67 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The bool is stored in an INTEGER column, and because it is nullable, existing rows
            // get null and need no default value.
            migrationBuilder.AddColumn<bool>(
                name: "IsAdvanceWholesale",
                table: "InvoiceItems",
                type: "INTEGER",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back deletes the column together with every value stored in it.
            migrationBuilder.DropColumn(
                name: "IsAdvanceWholesale",
                table: "InvoiceItems");
        }
    }
}
