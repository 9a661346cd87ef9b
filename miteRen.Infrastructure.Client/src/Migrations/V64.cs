/*
 * Schema migration for PosDbContext that adds two required text columns to the DeliveryNotes table
 * and removes them again when rolled back.
 */
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    [DbContext(typeof(PosDbContext))]
    [Migration("20260328191448_V64")]
    public partial class V64 : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Both columns are declared non-nullable, so the default value fills them in for rows
            // that already exist when the migration runs.
            migrationBuilder.AddColumn<string>(
                name: "DiscountGroup",
                table: "DeliveryNotes",
                type: "TEXT",
                nullable: false,
                defaultValue: "");

            migrationBuilder.AddColumn<string>(
                name: "PriceSegmentId",
                table: "DeliveryNotes",
                type: "TEXT",
                nullable: false,
                defaultValue: "");
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Rolling back drops both columns, discarding any values written to them after Up ran.
            migrationBuilder.DropColumn(
                name: "DiscountGroup",
                table: "DeliveryNotes");

            migrationBuilder.DropColumn(
                name: "PriceSegmentId",
                table: "DeliveryNotes");
        }
    }
}
