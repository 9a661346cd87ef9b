/*
 * EF Core migration that adds three columns to DeliveryNotes in Up and drops the same three in
 * Down, so the two methods must stay mirror images.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(PosDbContext))]
    [Migration("20260321135140_V62")]
    public partial class V62 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Required flag stored as INTEGER; existing rows receive false, which lets the NOT
            // NULL constraint apply to data already in the table.
            migrationBuilder.AddColumn<bool>(
                name: "Consignation",
                table: "DeliveryNotes",
                type: "INTEGER",
                nullable: false,
                defaultValue: false);

            // Required text column, so existing rows need a default value before NOT NULL can
            // hold.
            migrationBuilder.AddColumn<string>(
                name: "ConsignmentWarehouseId",
                table: "DeliveryNotes",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            // Nullable, so existing rows simply hold NULL and no default is needed.
            migrationBuilder.AddColumn<string>(
                name: "OrderBookId",
                table: "DeliveryNotes",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping these columns discards their stored values, so a downgrade cannot be
            // reversed without losing that data.
            migrationBuilder.DropColumn(
                name: "Consignation",
                table: "DeliveryNotes");

            migrationBuilder.DropColumn(
                name: "ConsignmentWarehouseId",
                table: "DeliveryNotes");

            // Any OrderBookId values written after the upgrade are lost here.
            migrationBuilder.DropColumn(
                name: "OrderBookId",
                table: "DeliveryNotes");
        }
    }
}
