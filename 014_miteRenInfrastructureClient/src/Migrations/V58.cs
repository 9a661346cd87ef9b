#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Sqlite.Metadata;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    [DbContext(typeof(PosDbContext))]
    [Migration("20251001000000_V58")]
    public partial class V58 : Migration
    {
        /// <summary>
        /// Rolling back this step undoes the table creation, so any rows logged for invoices are
        /// lost with it.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Only this table is dropped here; the name must match the one created by this step.
            migrationBuilder.DropTable(
                name: "InvoiceMonriPosTerminalLogs");
        }
    }
}
