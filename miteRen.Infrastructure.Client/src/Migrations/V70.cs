/*
 * Extends the DeliveryNotes table with seven integer columns whose names end in "Source", and
 * removes them again when rolled back. Up adds each column as non-nullable with a default of 0.
 * Down drops the same seven columns, so applying Up then Down leaves the table's columns as they
 * were before.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(miteRen.Infrastructure.Client.Persistence.App.PosDbContext))]
    [Migration("20260619064536_V70")]
    public partial class V70 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is non-nullable, so the default of 0 is what rows already in
            // DeliveryNotes receive when the column is added. Any code that reads these columns
            // therefore has to treat 0 as the value for rows stored before this migration.
            migrationBuilder.AddColumn<int>(
                name: "AccountingBookGroupSource",
                table: "DeliveryNotes",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "ClerkSource",
                table: "DeliveryNotes",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "ConsignmentWarehouseSource",
                table: "DeliveryNotes",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "CostCenterSource",
                table: "DeliveryNotes",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "DiscountGroupSource",
                table: "DeliveryNotes",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<int>(
                name: "InvoiceBookSource",
                table: "DeliveryNotes",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            // This is the last of seven additions that follow the same pattern: same table,
            // INTEGER type, not nullable, default 0.
            migrationBuilder.AddColumn<int>(
                name: "PriceSegmentSource",
                table: "DeliveryNotes",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back discards every value written to these columns since Up ran, because the
            // columns are dropped and not copied anywhere.
            migrationBuilder.DropColumn(
                name: "AccountingBookGroupSource",
                table: "DeliveryNotes");

            migrationBuilder.DropColumn(
                name: "ClerkSource",
                table: "DeliveryNotes");

            migrationBuilder.DropColumn(
                name: "ConsignmentWarehouseSource",
                table: "DeliveryNotes");

            migrationBuilder.DropColumn(
                name: "CostCenterSource",
                table: "DeliveryNotes");

            migrationBuilder.DropColumn(
                name: "DiscountGroupSource",
                table: "DeliveryNotes");

            migrationBuilder.DropColumn(
                name: "InvoiceBookSource",
                table: "DeliveryNotes");

            // Each column added in Up has one matching drop here. A column added to Up without a
            // matching drop would stay in the table after a rollback.
            migrationBuilder.DropColumn(
                name: "PriceSegmentSource",
                table: "DeliveryNotes");
        }
    }
}
