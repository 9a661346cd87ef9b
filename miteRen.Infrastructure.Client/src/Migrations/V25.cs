/*
 * Moves the database schema forward by renaming the Invoices status column to DocumentStatus and
 * adding tables for delivery notes and their items, and moves it back again. Up renames the column
 * first, then replaces the two old status indexes with ones built on the new name and adds three
 * further composite Invoices indexes. It then creates DeliveryNotes before DeliveryNoteItems and
 * indexes both new tables. Down drops the two tables child first, restores the column name and
 * renames two of the status indexes back. Entity Framework Core calls Up when migrating to this
 * version and Down when rolling back below it.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <inheritdoc />
    public partial class V25 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Reverses Down: the invoice status column and its indexes take their new name, and the delivery note tables are created.
            migrationBuilder.RenameColumn(
                name: "InvoiceStatus",
                table: "Invoices",
                newName: "DocumentStatus");

            // SQLite cannot rename an index, so both are made again under their new names.
            migrationBuilder.DropIndex(
                name: "IX_Invoices_InvoiceStatus_BusinessPremiseId_ElectronicDeviceId",
                table: "Invoices");

            // The column rename above does not change index names, so this index still carries
            // InvoiceStatus in its name while already covering DocumentStatus, and it has to be
            // dropped under that old name.
            migrationBuilder.DropIndex(
                name: "IX_Invoices_InvoiceStatus",
                table: "Invoices");

            // These indexes list DocumentStatus as a column, so they can only be built after the
            // rename at the top of Up has made that column exist. Moving them above the rename
            // would fail on an unknown column.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_DocumentStatus_BusinessPremiseId_ElectronicDeviceId",
                table: "Invoices",
                columns: new[] { "DocumentStatus", "BusinessPremiseId", "ElectronicDeviceId" });

            // Takes over from IX_Invoices_InvoiceStatus one for one, so a filter on status alone
            // keeps an index of its own.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_DocumentStatus",
                table: "Invoices",
                column: "DocumentStatus");

            // A composite index is usable from its leftmost columns onward. This one serves a
            // filter on BusinessPremiseId and ElectronicDeviceId, optionally narrowed by
            // DocumentStatus and then CustomerId. It does not serve a filter on CustomerId by
            // itself.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_BusinessPremiseId_ElectronicDeviceId_DocumentStatus_CustomerId",
                table: "Invoices",
                columns: new[] { "BusinessPremiseId", "ElectronicDeviceId", "DocumentStatus", "CustomerId" });

            // Shares its first three columns with the index above but ends in Year. A lookup by
            // premise, device, status and year can therefore be answered from the index instead of
            // a scan of Invoices.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_BusinessPremiseId_ElectronicDeviceId_DocumentStatus_Year",
                table: "Invoices",
                columns: new[] { "BusinessPremiseId", "ElectronicDeviceId", "DocumentStatus", "Year" });

            // Pairs DocumentStatus with SynchronizationStatus. A query on both statuses, or on
            // DocumentStatus alone, can seek into it. A query on SynchronizationStatus alone
            // cannot, because that column comes second.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_DocumentStatus_SynchronizationStatus",
                table: "Invoices",
                columns: new[] { "DocumentStatus", "SynchronizationStatus" });

            // DeliveryNotes is created before DeliveryNoteItems because the items table names it
            // as the principal of a foreign key. DateTime columns are stored as TEXT, bool as
            // INTEGER and double as REAL. DeliveryNoteNumber, IssueDateTime, DocumentStatus and
            // SynchronizationStatus are among the nullable columns. Each column declared
            // non-nullable here has no default, so an insert that omits it fails.
            migrationBuilder.CreateTable(
                name: "DeliveryNotes",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    BusinessPremiseId = table.Column<string>(type: "TEXT", nullable: false),
                    ElectronicDeviceId = table.Column<string>(type: "TEXT", nullable: false),
                    DeliveryNoteNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    DeliveryNoteBackendNumber = table.Column<string>(type: "TEXT", nullable: false),
                    Year = table.Column<int>(type: "INTEGER", nullable: false),
                    TransactionType = table.Column<int>(type: "INTEGER", nullable: false),
                    DeliveryNoteText = table.Column<string>(type: "TEXT", nullable: false),
                    DeliveryNoteDate = table.Column<DateTime>(type: "TEXT", nullable: false),
                    PaymentInDays = table.Column<int>(type: "INTEGER", nullable: false),
                    IssueDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ShopId = table.Column<string>(type: "TEXT", nullable: false),
                    RecipientName = table.Column<string>(type: "TEXT", nullable: false),
                    RecipientName2 = table.Column<string>(type: "TEXT", nullable: false),
                    RecipientAddress = table.Column<string>(type: "TEXT", nullable: false),
                    RecipientPost = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerTempId = table.Column<int>(type: "INTEGER", nullable: false),
                    CustomerId = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerName = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerAddress = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerStreetNumber = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerPost = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerCity = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerCountry = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerRegistrationNumber = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerVAT = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerVATLiability = table.Column<int>(type: "INTEGER", nullable: false),
                    CustomerIdentificationNumber = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerIBANNumber = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerPhoneNumber = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerGSM = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerEMail = table.Column<string>(type: "TEXT", nullable: true),
                    CustomerTypeId = table.Column<string>(type: "TEXT", nullable: true),
                    SaveToCodeTable = table.Column<bool>(type: "INTEGER", nullable: false),
                    CustomerDiscount = table.Column<double>(type: "REAL", nullable: true),
                    DraftName = table.Column<string>(type: "TEXT", nullable: true),
                    CashierId = table.Column<string>(type: "TEXT", nullable: false),
                    WarehouseId = table.Column<string>(type: "TEXT", nullable: false),
                    AccountingBookGroup = table.Column<string>(type: "TEXT", nullable: true),
                    CostCenter = table.Column<string>(type: "TEXT", nullable: true),
                    CostUnit = table.Column<string>(type: "TEXT", nullable: true),
                    Clerk = table.Column<string>(type: "TEXT", nullable: true),
                    WorkOrder = table.Column<string>(type: "TEXT", nullable: true),
                    Analytic = table.Column<string>(type: "TEXT", nullable: true),
                    DiscountPercent = table.Column<double>(type: "REAL", nullable: true),
                    DiscountPercent2 = table.Column<double>(type: "REAL", nullable: true),
                    DiscountPercent3 = table.Column<double>(type: "REAL", nullable: true),
                    CalculateFromVAT = table.Column<bool>(type: "INTEGER", nullable: false),
                    PaymentMethodType = table.Column<string>(type: "TEXT", nullable: true),
                    Document = table.Column<string>(type: "TEXT", nullable: true),
                    DocumentStatus = table.Column<int>(type: "INTEGER", nullable: true),
                    SynchronizationStatus = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // SQLite generates no value for a TEXT primary key, so every row needs its Id
                    // set before insert, and an insert that repeats an existing Id fails.
                    table.PrimaryKey("PK_DeliveryNotes", x => x.Id);
                });

            // Several columns reuse names from DeliveryNotes, such as WarehouseId, the three
            // DiscountPercent columns and AccountingBookGroup through Analytic. They are separate
            // per-item columns with no link to the note's values. Only Id, ConsecutiveNr, Name,
            // MeasurementUnit, TransactionType, ItemPriceSource, ItemDiscountSource and
            // VoucherType are required. Every price, VAT and discount amount may be null.
            migrationBuilder.CreateTable(
                name: "DeliveryNoteItems",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    ConsecutiveNr = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    MeasurementUnit = table.Column<string>(type: "TEXT", nullable: false),
                    ItemCode = table.Column<string>(type: "TEXT", nullable: true),
                    WarehouseId = table.Column<string>(type: "TEXT", nullable: true),
                    Quantity = table.Column<double>(type: "REAL", nullable: true),
                    VATRateId = table.Column<string>(type: "TEXT", nullable: true),
                    VATBase = table.Column<double>(type: "REAL", nullable: true),
                    VATAmount = table.Column<double>(type: "REAL", nullable: true),
                    VATRate = table.Column<double>(type: "REAL", nullable: true),
                    OriginalVATRateId = table.Column<string>(type: "TEXT", nullable: true),
                    OriginalVATRate = table.Column<double>(type: "REAL", nullable: true),
                    OriginalVATAmount = table.Column<double>(type: "REAL", nullable: true),
                    TransactionType = table.Column<int>(type: "INTEGER", nullable: false),
                    ItemPrice = table.Column<double>(type: "REAL", nullable: true),
                    ItemPriceWithoutVAT = table.Column<double>(type: "REAL", nullable: true),
                    PricelistItemPrice = table.Column<double>(type: "REAL", nullable: true),
                    PricelistItemDiscount = table.Column<double>(type: "REAL", nullable: true),
                    ForcedPriceList = table.Column<string>(type: "TEXT", nullable: true),
                    ItemPriceSource = table.Column<int>(type: "INTEGER", nullable: false),
                    ItemDiscountSource = table.Column<int>(type: "INTEGER", nullable: false),
                    ItemPriceCalculationDescription = table.Column<string>(type: "TEXT", nullable: true),
                    ItemDiscountCalculationDescription = table.Column<string>(type: "TEXT", nullable: true),
                    BasePrice = table.Column<double>(type: "REAL", nullable: true),
                    BaseValue = table.Column<double>(type: "REAL", nullable: true),
                    Price = table.Column<double>(type: "REAL", nullable: true),
                    Value = table.Column<double>(type: "REAL", nullable: true),
                    BasePriceWithoutVAT = table.Column<double>(type: "REAL", nullable: true),
                    BaseValueWithoutVAT = table.Column<double>(type: "REAL", nullable: true),
                    PriceWithoutVAT = table.Column<double>(type: "REAL", nullable: true),
                    ValueWithoutVAT = table.Column<double>(type: "REAL", nullable: true),
                    DiscountPercent = table.Column<double>(type: "REAL", nullable: true),
                    DiscountPercent2 = table.Column<double>(type: "REAL", nullable: true),
                    DiscountPercent3 = table.Column<double>(type: "REAL", nullable: true),
                    DiscountInAmount = table.Column<double>(type: "REAL", nullable: true),
                    DiscountInAmount2 = table.Column<double>(type: "REAL", nullable: true),
                    DiscountInAmount3 = table.Column<double>(type: "REAL", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: true),
                    AccountingBookGroup = table.Column<string>(type: "TEXT", nullable: true),
                    CostCenter = table.Column<string>(type: "TEXT", nullable: true),
                    CostUnit = table.Column<string>(type: "TEXT", nullable: true),
                    Clerk = table.Column<string>(type: "TEXT", nullable: true),
                    WorkOrder = table.Column<string>(type: "TEXT", nullable: true),
                    Analytic = table.Column<string>(type: "TEXT", nullable: true),
                    AdvanceId = table.Column<string>(type: "TEXT", nullable: true),
                    AdvanceNumber = table.Column<string>(type: "TEXT", nullable: true),
                    AdvanceYear = table.Column<int>(type: "INTEGER", nullable: true),
                    Type = table.Column<string>(type: "TEXT", nullable: true),
                    VoucherType = table.Column<int>(type: "INTEGER", nullable: false),
                    CompoundId = table.Column<string>(type: "TEXT", nullable: true),
                    DeliveryNoteId = table.Column<string>(type: "TEXT", nullable: true),
                    ReturnFee = table.Column<double>(type: "REAL", nullable: true)
                },
                constraints: table =>
                {
                    // As with DeliveryNotes, Id is TEXT and must be supplied by the caller.
                    // CompoundId and DeliveryNoteId below hold such Id strings.
                    table.PrimaryKey("PK_DeliveryNoteItems", x => x.Id);
                    // CompoundId points at another row of this same table, so an item can hang
                    // under another item. With cascade, deleting an item also deletes every item
                    // whose CompoundId names it, and those deletions cascade further down the
                    // chain. A null CompoundId means the item has no parent item.
                    table.ForeignKey(
                        name: "FK_DeliveryNoteItems_DeliveryNoteItems_CompoundId",
                        column: x => x.CompoundId,
                        principalTable: "DeliveryNoteItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a delivery note deletes its items through this cascade, and their
                    // child items through the self-reference above. DeliveryNoteId is nullable, so
                    // an item may belong to no note, and such rows are untouched when notes are
                    // deleted.
                    table.ForeignKey(
                        name: "FK_DeliveryNoteItems_DeliveryNotes_DeliveryNoteId",
                        column: x => x.DeliveryNoteId,
                        principalTable: "DeliveryNotes",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // SQLite does not index foreign key columns by itself. This index and the one on
            // DeliveryNoteId let the cascading deletes find child rows without scanning the whole
            // table.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNoteItems_CompoundId",
                table: "DeliveryNoteItems",
                column: "CompoundId");

            // The index is not unique, so two items may share a ConsecutiveNr, even within one
            // note, since nothing here ties the number to DeliveryNoteId.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNoteItems_ConsecutiveNr",
                table: "DeliveryNoteItems",
                column: "ConsecutiveNr");

            // Also serves loading all items of one delivery note by that note's Id.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNoteItems_DeliveryNoteId",
                table: "DeliveryNoteItems",
                column: "DeliveryNoteId");

            // ItemCode is nullable and the index is not unique, so any number of items may have no
            // code or share the same code.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNoteItems_ItemCode",
                table: "DeliveryNoteItems",
                column: "ItemCode");

            // WarehouseId is nullable here, unlike on DeliveryNotes, so items without a warehouse
            // are allowed and are indexed under null.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNoteItems_WarehouseId",
                table: "DeliveryNoteItems",
                column: "WarehouseId");

            // BusinessPremiseId is also the second column of the composite index created further
            // down. That composite cannot serve a premise-only filter because DocumentStatus leads
            // it, so this separate index covers that case.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNotes_BusinessPremiseId",
                table: "DeliveryNotes",
                column: "BusinessPremiseId");

            // CustomerTempId is a required INTEGER while CustomerId is TEXT, and of the two only
            // CustomerTempId gets an index on this table.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNotes_CustomerTempId",
                table: "DeliveryNotes",
                column: "CustomerTempId");

            // DeliveryNoteDate is a DateTime kept as TEXT. EF Core writes these values year first,
            // so the stored strings sort in date order and this index can serve date ranges and
            // ordering by date.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNotes_DeliveryNoteDate",
                table: "DeliveryNotes",
                column: "DeliveryNoteDate");

            // DeliveryNoteNumber is nullable and the index is not unique. Several notes may lack a
            // number or hold the same one, and nothing in this schema prevents that.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNotes_DeliveryNoteNumber",
                table: "DeliveryNotes",
                column: "DeliveryNoteNumber");

            // Uses the same naming pattern as the Invoices status indexes created at the top of
            // Up, so status lookups on both document kinds are indexed alike.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNotes_DocumentStatus",
                table: "DeliveryNotes",
                column: "DocumentStatus");

            // Leads with DocumentStatus, so it serves a status filter, optionally narrowed by
            // premise and then by device. It does not serve a filter on premise and device without
            // a status.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNotes_DocumentStatus_BusinessPremiseId_ElectronicDeviceId",
                table: "DeliveryNotes",
                columns: new[] { "DocumentStatus", "BusinessPremiseId", "ElectronicDeviceId" });

            // ElectronicDeviceId sits third in the composite above and leads no other
            // DeliveryNotes index, so a filter on the device alone relies on this one.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNotes_ElectronicDeviceId",
                table: "DeliveryNotes",
                column: "ElectronicDeviceId");

            // Year is required on every note. This index serves lookups by year alone, which none
            // of the DeliveryNotes composites cover because none of them contains Year.
            migrationBuilder.CreateIndex(
                name: "IX_DeliveryNotes_Year",
                table: "DeliveryNotes",
                column: "Year");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Item rows are dropped before their parent notes, so any foreign key from
            // DeliveryNoteItems to DeliveryNotes is gone before the parent table is removed.
            migrationBuilder.DropTable(
                name: "DeliveryNoteItems");

            // Dropping a table in SQLite also drops every index on it, so the delivery note
            // indexes created in Up need no DropIndex calls of their own.
            migrationBuilder.DropTable(
                name: "DeliveryNotes");

            // The rename keeps the column's stored data. Indexes on the column follow it to the
            // new name, while their names still read DocumentStatus until the RenameIndex calls
            // below run.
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

            // Second of the two index renames. Each takes a name created in Up and returns it to
            // the InvoiceStatus form, so afterwards both the column and these two index names read
            // InvoiceStatus.
            migrationBuilder.RenameIndex(
                name: "IX_Invoices_DocumentStatus",
                table: "Invoices",
                newName: "IX_Invoices_InvoiceStatus");
        }
    }
}
