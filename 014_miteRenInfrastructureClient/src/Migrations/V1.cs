using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    public partial class V1 : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes every table this schema version creates, so all stored data is lost.
            migrationBuilder.DropTable(
                name: "FURSLog");

            migrationBuilder.DropTable(
                name: "InvoiceChanges");

            migrationBuilder.DropTable(
                name: "InvoiceItems");

            migrationBuilder.DropTable(
                name: "InvoicePayments");

            migrationBuilder.DropTable(
                name: "InvoicePosTerminalLogs");

            migrationBuilder.DropTable(
                name: "InvoicePrintCopies");

            migrationBuilder.DropTable(
                name: "PosHardware");

            migrationBuilder.DropTable(
                name: "PosParameter");

            // Invoices is dropped last because the invoice child tables (changes, items, payments,
            // terminal logs, print copies) are removed above it; dropping it first could fail on
            // their references to it.
            migrationBuilder.DropTable(
                name: "Invoices");
        }
    }
}
