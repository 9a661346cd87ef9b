/*
 * Adds four columns to the DeliveryNoteItems table when applied, and drops the same four when
 * rolled back. Batch and serial numbers are each stored as optional text with a required integer
 * mode column beside them. Up and Down mirror each other so the table returns to its prior shape.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(PosDbContext))]
    [Migration("20260607084010_V68")]
    public partial class V68 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable text, so existing item rows need no value and stay valid after the column
            // is added.
            migrationBuilder.AddColumn<string>(
                name: "BatchNumber",
                table: "DeliveryNoteItems",
                type: "TEXT",
                nullable: true);

            // The column is non-nullable, so the default of 0 is what existing rows receive when
            // it is added.
            migrationBuilder.AddColumn<int>(
                name: "BatchNumberMode",
                table: "DeliveryNoteItems",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "SerialNumber",
                table: "DeliveryNoteItems",
                type: "TEXT",
                nullable: true);

            // As with BatchNumberMode, existing rows start at 0.
            migrationBuilder.AddColumn<int>(
                name: "SerialNumberMode",
                table: "DeliveryNoteItems",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards any batch, serial or mode values stored in them.
            migrationBuilder.DropColumn(
                name: "BatchNumber",
                table: "DeliveryNoteItems");

            migrationBuilder.DropColumn(
                name: "BatchNumberMode",
                table: "DeliveryNoteItems");

            migrationBuilder.DropColumn(
                name: "SerialNumber",
                table: "DeliveryNoteItems");

            migrationBuilder.DropColumn(
                name: "SerialNumberMode",
                table: "DeliveryNoteItems");
        }
    }
}
