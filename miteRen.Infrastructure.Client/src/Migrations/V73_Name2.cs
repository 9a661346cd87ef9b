/*
 * Adds a required text column named Name2 to the InvoiceItems and DeliveryNoteItems tables of the
 * PosDbContext database. Rolling the migration back drops both columns again.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(PosDbContext))]
    [Migration("20261005092026_V73_Name2")]
    public partial class V73_Name2 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column cannot be null, so the default value is what fills it in rows that
            // already exist when the migration runs.
            migrationBuilder.AddColumn<string>(
                name: "Name2",
                table: "InvoiceItems",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "Name2",
                table: "DeliveryNoteItems",
                type: "TEXT",
                nullable: false,
                defaultValue: "");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards any Name2 values stored since the upgrade, and a later
            // reapply cannot restore them.
            migrationBuilder.DropColumn(
                name: "Name2",
                table: "InvoiceItems");

            migrationBuilder.DropColumn(
                name: "Name2",
                table: "DeliveryNoteItems");
        }
    }
}
