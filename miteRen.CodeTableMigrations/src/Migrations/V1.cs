/*
 * Undoes the V1 schema by dropping its tables one by one. Entity Framework Core runs this Down
 * step when the database is rolled back past V1. Four tables are left until the end of the
 * sequence.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace miteRen.CodeTableMigrations.Migrations
{
    public partial class V1 : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Each DropTable call only adds an operation to the builder, and the operations then
            // run in the order they were added.
            migrationBuilder.DropTable("ButtonSchema");

            migrationBuilder.DropTable("Cashier");

            migrationBuilder.DropTable("ComponentItem");

            migrationBuilder.DropTable("Country");

            migrationBuilder.DropTable("Discount");

            migrationBuilder.DropTable("Discount2");

            migrationBuilder.DropTable("DiscountGroup");

            migrationBuilder.DropTable("EANCode");

            migrationBuilder.DropTable("Inventory");

            migrationBuilder.DropTable("ItemDiscount");

            migrationBuilder.DropTable("LegalPerson");

            migrationBuilder.DropTable("Parameter");

            migrationBuilder.DropTable("PaymentCards");

            migrationBuilder.DropTable("PosReport");

            migrationBuilder.DropTable("PostalNumber");

            migrationBuilder.DropTable("PresetView");

            migrationBuilder.DropTable("PriceListItem");

            migrationBuilder.DropTable("PriceListLegalPerson");

            migrationBuilder.DropTable("PriceSegment");

            migrationBuilder.DropTable("VatItemRate");

            // Item, PriceList, ItemGroup and VatItem come last. If other tables hold foreign keys
            // to them, dropping them earlier would fail while those references still exist.
            migrationBuilder.DropTable("Item");

            migrationBuilder.DropTable("PriceList");

            migrationBuilder.DropTable("ItemGroup");

            migrationBuilder.DropTable("VatItem");
        }
    }
}
