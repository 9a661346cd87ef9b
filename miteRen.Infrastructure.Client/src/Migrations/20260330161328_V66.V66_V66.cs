/*
 * Adds a nullable text column InvoiceBookId to the DeliveryNotes table when applied, and removes
 * it when rolled back.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Migrations;

/// <inheritdoc />
[DbContext(typeof(PosDbContext))]
[Migration("20260330161328_V66")]
public partial class V66 : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Because the column is nullable and has no default, existing delivery notes get null
        // here.
        migrationBuilder.AddColumn<string>(
            name: "InvoiceBookId",
            table: "DeliveryNotes",
            type: "TEXT",
            nullable: true);
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Rolling back deletes any values already stored in this column.
        migrationBuilder.DropColumn(
            name: "InvoiceBookId",
            table: "DeliveryNotes");
    }
}
