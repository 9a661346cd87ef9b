using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <inheritdoc />
    public partial class V25 : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Item rows are dropped before their parent notes, so any foreign key from
            // DeliveryNoteItems to DeliveryNotes is gone before the parent table is removed.
            migrationBuilder.DropTable(
                name: "DeliveryNoteItems");

            migrationBuilder.DropTable(
                name: "DeliveryNotes");

            migrationBuilder.RenameColumn(
                name: "DocumentStatus",
                table: "Invoices",
                newName: "InvoiceStatus");

            // Index names carry the column name, so both indexes are renamed back to match the
            // restored InvoiceStatus column.
            migrationBuilder.RenameIndex(
                name: "IX_Invoices_DocumentStatus_BusinessPremiseId_ElectronicDeviceId",
                table: "Invoices",
                newName: "IX_Invoices_InvoiceStatus_BusinessPremiseId_ElectronicDeviceId");

            migrationBuilder.RenameIndex(
                name: "IX_Invoices_DocumentStatus",
                table: "Invoices",
                newName: "IX_Invoices_InvoiceStatus");
        }
    }
}
