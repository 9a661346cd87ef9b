/*
 * Schema migration for the PosDbContext model. Up adds four nullable sales-book columns to the
 * Invoices table, and Down drops the same four, so applying and then reverting it leaves the table
 * as it was.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(PosDbContext))]
    [Migration("20260320104736_V61")]
    public partial class V61 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The DateTime column is given column type TEXT, so dates are stored as text values
            // rather than as a native date type. Setting nullable to true lets existing invoice
            // rows take null without needing a default.
            migrationBuilder.AddColumn<DateTime>(
                name: "SalesBookInvoiceDate",
                table: "Invoices",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SalesBookInvoiceNumber",
                table: "Invoices",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SalesBookSerialNumber",
                table: "Invoices",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SalesBookSetNumber",
                table: "Invoices",
                type: "TEXT",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down undoes Up column by column. Any values held in these columns are lost when the
            // migration is reverted.
            migrationBuilder.DropColumn(
                name: "SalesBookInvoiceDate",
                table: "Invoices");

            migrationBuilder.DropColumn(
                name: "SalesBookInvoiceNumber",
                table: "Invoices");

            migrationBuilder.DropColumn(
                name: "SalesBookSerialNumber",
                table: "Invoices");

            migrationBuilder.DropColumn(
                name: "SalesBookSetNumber",
                table: "Invoices");
        }
    }
}
