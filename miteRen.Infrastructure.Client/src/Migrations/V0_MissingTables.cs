/*
 * Creates five tables and their indexes in the client SQLite database. They are RegisterEntry,
 * which has no foreign keys, two child tables of DeliveryNotes, and two card-terminal log tables
 * that belong to Invoices. Up builds every table first and only then the indexes, since an index
 * needs its table to exist. Down drops just these five tables and leaves Invoices and
 * DeliveryNotes alone. Keys are TEXT ids; dates are stored as TEXT, flags as INTEGER and amounts
 * as REAL, as EF Core's SQLite provider maps those types.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <summary>
    /// Creates the tables PosDbContext maps that none of the migrations present creates (they came
    /// in migrations that are missing), so that a new database gets every table. Ordered first;
    /// SQLite accepts the references to Invoices and DeliveryNotes, which V1 and V25 create.
    /// </summary>
    [DbContext(typeof(PosDbContext))]
    [Migration("20231004060048_V0_MissingTables")]
    public partial class V0_MissingTables : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // RegisterEntry stands on its own. RegisterId, BusinessPremiseId, ElectronicDeviceId
            // and LegalPersonId are plain TEXT with no foreign key, so the database does not check
            // that they point anywhere. The NOT NULL TEXT columns reject NULL on insert; only the
            // years, numbers, dates and the Inflow and Expense amounts may be left empty.
            migrationBuilder.CreateTable(
                name: "RegisterEntry",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Number = table.Column<string>(type: "TEXT", nullable: false),
                    Year = table.Column<int>(type: "INTEGER", nullable: true),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: true),
                    FURSInvoiceNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    InvoiceNumber = table.Column<string>(type: "TEXT", nullable: true),
                    BookingType = table.Column<int>(type: "INTEGER", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    ExpenseType = table.Column<string>(type: "TEXT", nullable: false),
                    RegisterId = table.Column<string>(type: "TEXT", nullable: false),
                    Note = table.Column<string>(type: "TEXT", nullable: false),
                    Inflow = table.Column<double>(type: "REAL", nullable: true),
                    Expense = table.Column<double>(type: "REAL", nullable: true),
                    InvoiceYear = table.Column<int>(type: "INTEGER", nullable: true),
                    BusinessPremiseId = table.Column<string>(type: "TEXT", nullable: false),
                    ElectronicDeviceId = table.Column<string>(type: "TEXT", nullable: false),
                    WarehouseCode = table.Column<string>(type: "TEXT", nullable: false),
                    DateInflow = table.Column<DateTime>(type: "TEXT", nullable: true),
                    OriginalRegister = table.Column<string>(type: "TEXT", nullable: false),
                    OriginalDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TransferDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    LegalPersonId = table.Column<string>(type: "TEXT", nullable: false),
                    LegalPersonName = table.Column<string>(type: "TEXT", nullable: false),
                    LedgerAccount = table.Column<string>(type: "TEXT", nullable: false),
                    IsSynced = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Id is the only key. The numbering rule comes from the unique index on Year,
                    // Number and Type at the end of Up.
                    table.PrimaryKey("PK_RegisterEntry", x => x.Id);
                });

            // Amount and AdvanceYear are required here. The link to a delivery note is optional,
            // because DeliveryNoteId is nullable.
            migrationBuilder.CreateTable(
                name: "DeliveryNoteAdvances",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    AdvanceNumber = table.Column<string>(type: "TEXT", nullable: false),
                    AdvanceYear = table.Column<int>(type: "INTEGER", nullable: false),
                    DeliveryNoteId = table.Column<string>(type: "TEXT", nullable: true),
                    Amount = table.Column<double>(type: "REAL", nullable: false),
                    ChangeStatus = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DeliveryNoteAdvances", x => x.Id);
                    // Cascade: deleting a delivery note deletes its advances. Rows whose
                    // DeliveryNoteId is NULL are never touched by it.
                    table.ForeignKey(
                        name: "FK_DeliveryNoteAdvances_DeliveryNotes_DeliveryNoteId",
                        column: x => x.DeliveryNoteId,
                        principalTable: "DeliveryNotes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Every print copy must name a delivery note, since DeliveryNoteId is NOT NULL;
            // CopyNumber and CreatedDate may be NULL.
            migrationBuilder.CreateTable(
                name: "DeliveryNotePrintCopies",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: false),
                    CopyNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeliveryNoteId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_DeliveryNotePrintCopies", x => x.Id);
                    // Deleting a delivery note removes its print copies through this cascade, so
                    // this table needs no separate cleanup when a note is deleted.
                    table.ForeignKey(
                        name: "FK_DeliveryNotePrintCopies_DeliveryNotes_DeliveryNoteId",
                        column: x => x.DeliveryNoteId,
                        principalTable: "DeliveryNotes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // One row per logged terminal exchange for an invoice. Request, response, slips and
            // error text are NOT NULL TEXT, so a missing value cannot be stored as NULL. Amount,
            // the dates and InternalYear are nullable.
            migrationBuilder.CreateTable(
                name: "InvoiceLannezoPosTerminalLogs",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CardName = table.Column<string>(type: "TEXT", nullable: false),
                    PaymentVoid = table.Column<string>(type: "TEXT", nullable: false),
                    TransactionId = table.Column<string>(type: "TEXT", nullable: false),
                    ReferenceId = table.Column<string>(type: "TEXT", nullable: false),
                    PosRequest = table.Column<string>(type: "TEXT", nullable: false),
                    PosResponse = table.Column<string>(type: "TEXT", nullable: false),
                    Cashier = table.Column<string>(type: "TEXT", nullable: false),
                    Slip = table.Column<string>(type: "TEXT", nullable: false),
                    MerchantSlip = table.Column<string>(type: "TEXT", nullable: false),
                    TerminalId = table.Column<string>(type: "TEXT", nullable: false),
                    ErrorId = table.Column<string>(type: "TEXT", nullable: false),
                    Error = table.Column<string>(type: "TEXT", nullable: false),
                    InternalNumber = table.Column<string>(type: "TEXT", nullable: false),
                    Amount = table.Column<double>(type: "REAL", nullable: true),
                    DateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    InternalYear = table.Column<int>(type: "INTEGER", nullable: true),
                    When = table.Column<DateTime>(type: "TEXT", nullable: true),
                    InvoiceId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InvoiceLannezoPosTerminalLogs", x => x.Id);
                    // InvoiceId is required and cascades, so deleting an invoice deletes its log
                    // rows here.
                    table.ForeignKey(
                        name: "FK_InvoiceLannezoPosTerminalLogs_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same shape as the previous log table plus DeviceId, EcrId and AutorizationCode, all
            // NOT NULL. The two tables keep separate keys, indexes and cascades.
            migrationBuilder.CreateTable(
                name: "InvoiceSIXpaymentsPosTerminalLogs",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CardName = table.Column<string>(type: "TEXT", nullable: false),
                    PaymentVoid = table.Column<string>(type: "TEXT", nullable: false),
                    TransactionId = table.Column<string>(type: "TEXT", nullable: false),
                    ReferenceId = table.Column<string>(type: "TEXT", nullable: false),
                    PosRequest = table.Column<string>(type: "TEXT", nullable: false),
                    PosResponse = table.Column<string>(type: "TEXT", nullable: false),
                    Cashier = table.Column<string>(type: "TEXT", nullable: false),
                    Slip = table.Column<string>(type: "TEXT", nullable: false),
                    MerchantSlip = table.Column<string>(type: "TEXT", nullable: false),
                    DeviceId = table.Column<string>(type: "TEXT", nullable: false),
                    TerminalId = table.Column<string>(type: "TEXT", nullable: false),
                    EcrId = table.Column<string>(type: "TEXT", nullable: false),
                    ErrorId = table.Column<string>(type: "TEXT", nullable: false),
                    Error = table.Column<string>(type: "TEXT", nullable: false),
                    InternalNumber = table.Column<string>(type: "TEXT", nullable: false),
                    Amount = table.Column<double>(type: "REAL", nullable: true),
                    DateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    InternalYear = table.Column<int>(type: "INTEGER", nullable: true),
                    When = table.Column<DateTime>(type: "TEXT", nullable: true),
                    AutorizationCode = table.Column<string>(type: "TEXT", nullable: false),
                    InvoiceId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InvoiceSIXpaymentsPosTerminalLogs", x => x.Id);
                    // Cascades from Invoices, as the other log table does.
                    table.ForeignKey(
                        name: "FK_InvoiceSIXpaymentsPosTerminalLogs_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // AdvanceNumber and AdvanceYear get separate single-column indexes rather than one
            // combined index. Neither is unique, so the same advance number may occur more than
            // once.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNoteAdvances_AdvanceNumber",
                table: "DeliveryNoteAdvances",
                column: "AdvanceNumber");

            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNoteAdvances_AdvanceYear",
                table: "DeliveryNoteAdvances",
                column: "AdvanceYear");

            // Each foreign-key column gets its own index, which SQLite does not create by itself.
            // It speeds lookups of children by parent and the searches that cascade deletes run.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNoteAdvances_DeliveryNoteId",
                table: "DeliveryNoteAdvances",
                column: "DeliveryNoteId");

            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNotePrintCopies_DeliveryNoteId",
                table: "DeliveryNotePrintCopies",
                column: "DeliveryNoteId");

            // The two log tables are indexed the same way, on InvoiceId.
            migrationBuilder.CreateIndex(
                name: "IX_InvoiceLannezoPosTerminalLogs_InvoiceId",
                table: "InvoiceLannezoPosTerminalLogs",
                column: "InvoiceId");

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceSIXpaymentsPosTerminalLogs_InvoiceId",
                table: "InvoiceSIXpaymentsPosTerminalLogs",
                column: "InvoiceId");

            // Non-unique index for filtering and ordering register entries by Date; NULL dates are
            // allowed.
            migrationBuilder.CreateIndex(
                name: "IX_RegisterEntry_Date",
                table: "RegisterEntry",
                column: "Date");

            // Unique over the three columns together. With an entry of Year 5, Number A1 and Type
            // 1 stored, inserting another with those three values fails, while A1 with Type 2 is
            // accepted. SQLite treats NULLs as distinct in a unique index, so entries whose Year
            // is NULL never clash here.
            migrationBuilder.CreateIndex(
                name: "IX_RegisterEntry_Year_Number_Type",
                table: "RegisterEntry",
                columns: new[] { "Year", "Number", "Type" },
                unique: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down drops only the tables Up created. None of the five references another, so their
            // order does not matter. Dropping the child tables deletes their rows without touching
            // Invoices or DeliveryNotes.
            migrationBuilder.DropTable(
                name: "DeliveryNoteAdvances");

            migrationBuilder.DropTable(
                name: "DeliveryNotePrintCopies");

            // Dropping the terminal log tables discards every logged exchange they hold.
            migrationBuilder.DropTable(
                name: "InvoiceLannezoPosTerminalLogs");

            migrationBuilder.DropTable(
                name: "InvoiceSIXpaymentsPosTerminalLogs");

            // RegisterEntry goes last, though with no relations it could go anywhere. Its unique
            // index is dropped with it.
            migrationBuilder.DropTable(
                name: "RegisterEntry");
        }
    }
}
