/*
 * Adds a SQLite table that records payment-terminal transaction results, each tied to one invoice,
 * to the database behind PosDbContext. EF Core applies migrations for that context in the order of
 * their migration ids. Up builds the table, its keys and an invoice index, while Down only drops
 * the table. Money fields such as RequestedAmount and AuthorizedAmount are non-null INTEGER
 * columns, while optional amounts such as TipAmount and CashbackAmount are nullable, so a missing
 * value stays distinct from zero. TransactionDate is a DateTime kept in a TEXT column, and bools
 * are kept as INTEGER, which is how the SQLite provider stores those types.
 */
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
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Creates the table that Down drops.
            migrationBuilder.CreateTable(
                name: "InvoiceMonriPosTerminalLogs",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    InvoiceId = table.Column<string>(type: "TEXT", nullable: false),
                    TerminalId = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    RequestedAmount = table.Column<int>(type: "INTEGER", nullable: false),
                    AuthorizedAmount = table.Column<int>(type: "INTEGER", nullable: false),
                    CurrencyLabel = table.Column<string>(type: "TEXT", nullable: true),
                    PAN = table.Column<string>(type: "TEXT", nullable: true),
                    CardExpirationDate = table.Column<string>(type: "TEXT", nullable: true),
                    InvoiceNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    BatchNumber = table.Column<int>(type: "INTEGER", nullable: false),
                    ApprovalCode = table.Column<string>(type: "TEXT", nullable: true),
                    AuthorizationSequence = table.Column<string>(type: "TEXT", nullable: true),
                    Status = table.Column<string>(type: "TEXT", nullable: true),
                    TransactionDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CardName = table.Column<string>(type: "TEXT", nullable: true),
                    HostLogicalId = table.Column<string>(type: "TEXT", nullable: true),
                    MID = table.Column<string>(type: "TEXT", nullable: true),
                    ContactlessDevice = table.Column<bool>(type: "INTEGER", nullable: false),
                    AuthorizationMessage = table.Column<string>(type: "TEXT", nullable: true),
                    AcquirerResponseCode = table.Column<string>(type: "TEXT", nullable: true),
                    CardIssuerMerchantId = table.Column<string>(type: "TEXT", nullable: true),
                    PrintAuthorizationResultCode = table.Column<bool>(type: "INTEGER", nullable: false),
                    AuthorizationResultCode = table.Column<string>(type: "TEXT", nullable: true),
                    AuthorizationResultCodeString = table.Column<string>(type: "TEXT", nullable: true),
                    InstalmentCount = table.Column<int>(type: "INTEGER", nullable: false),
                    SelectedLanguage = table.Column<string>(type: "TEXT", nullable: true),
                    NfcAvailableOfflineSpendingAmount = table.Column<int>(type: "INTEGER", nullable: true),
                    PinBlock = table.Column<string>(type: "TEXT", nullable: true),
                    AcquirerName = table.Column<string>(type: "TEXT", nullable: true),
                    GracePeriod = table.Column<int>(type: "INTEGER", nullable: true),
                    ReferenceNumber = table.Column<string>(type: "TEXT", nullable: true),
                    AdditionalCardInfo = table.Column<string>(type: "TEXT", nullable: true),
                    CashbackAmount = table.Column<int>(type: "INTEGER", nullable: true),
                    AccountBalance = table.Column<int>(type: "INTEGER", nullable: true),
                    TipAmount = table.Column<int>(type: "INTEGER", nullable: true),
                    DiscountAmount = table.Column<int>(type: "INTEGER", nullable: true),
                    AcquirerDisplayName = table.Column<string>(type: "TEXT", nullable: true),
                    AcquirerTicketText = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Id is a non-null TEXT key with no default set in this step, so every
                    // inserted row must carry its own Id. A second row with an Id that is already
                    // present is rejected.
                    table.PrimaryKey("PK_InvoiceMonriPosTerminalLogs", x => x.Id);
                    // Each row must point at an existing Invoices row through the non-null
                    // InvoiceId whenever SQLite enforces foreign keys. Cascade means deleting an
                    // invoice also removes all of its terminal log rows, so these records never
                    // outlive their invoice. The Invoices table and its Id column must already
                    // exist when Up runs.
                    table.ForeignKey(
                        name: "FK_InvoiceMonriPosTerminalLogs_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // The index on InvoiceId is not unique, so one invoice can hold several log rows. It
            // serves lookups of an invoice's rows and lets the cascade delete find dependent rows
            // without scanning the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_InvoiceMonriPosTerminalLogs_InvoiceId",
                table: "InvoiceMonriPosTerminalLogs",
                column: "InvoiceId");
        }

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
