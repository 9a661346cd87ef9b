/*
 * Builds the client's core sales schema. This is an Invoices table, five tables hanging off it
 * (changes, items, payments, terminal logs, print copies), a FURSLog table with an optional link
 * to invoices, and two independent tables, PosHardware and PosParameter. Up creates Invoices
 * before the tables that reference it and adds all indexes once every table exists. Keys are TEXT
 * ids; dates are TEXT, flags INTEGER and amounts REAL, following the SQLite provider's mappings.
 * Most string columns are NOT NULL, while numbers and dates are mostly nullable.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    public partial class V1 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Creates the tables that Down drops, in their current shape less the columns that later migrations add.
            migrationBuilder.CreateTable(
                name: "Invoices",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    BusinessPremiseId = table.Column<string>(type: "TEXT", nullable: false),
                    ElectronicDeviceId = table.Column<string>(type: "TEXT", nullable: false),
                    InternalInvoiceNumber = table.Column<string>(type: "TEXT", nullable: false),
                    InvoiceNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    Year = table.Column<int>(type: "INTEGER", nullable: true),
                    DraftName = table.Column<string>(type: "TEXT", nullable: false),
                    Document = table.Column<string>(type: "TEXT", nullable: false),
                    IssueDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    CustomerId = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerName = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerAddress = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerStreetNumber = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerPost = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerCity = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerCountry = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerRegistrationNumber = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerVAT = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerIdentificationNumber = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerIBANNumber = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerPhoneNumber = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerGSM = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerEMail = table.Column<string>(type: "TEXT", nullable: false),
                    CustomerTempId = table.Column<int>(type: "INTEGER", nullable: false),
                    CustomerVATLiability = table.Column<int>(type: "INTEGER", nullable: false),
                    CustomerTypeId = table.Column<string>(type: "TEXT", nullable: true),
                    SaveToCodeTable = table.Column<bool>(type: "INTEGER", nullable: false),
                    DiscountInAmount = table.Column<double>(type: "REAL", nullable: true),
                    CustomerDiscount = table.Column<double>(type: "REAL", nullable: true),
                    DiscountPercent = table.Column<double>(type: "REAL", nullable: true),
                    CashierId = table.Column<string>(type: "TEXT", nullable: false),
                    WarehouseId = table.Column<string>(type: "TEXT", nullable: false),
                    PriceSegmentId = table.Column<string>(type: "TEXT", nullable: false),
                    TotalAmount = table.Column<double>(type: "REAL", nullable: true),
                    TotalDiscount = table.Column<double>(type: "REAL", nullable: true),
                    TotalPaymentWithoutVAT = table.Column<double>(type: "REAL", nullable: true),
                    TotalPayment = table.Column<double>(type: "REAL", nullable: true),
                    HeaderDescription = table.Column<string>(type: "TEXT", nullable: false),
                    FooterDescription = table.Column<string>(type: "TEXT", nullable: false),
                    ZOI = table.Column<string>(type: "TEXT", nullable: false),
                    EOR = table.Column<string>(type: "TEXT", nullable: false),
                    PosTerminalSlip = table.Column<string>(type: "TEXT", nullable: false),
                    CloseCustomerOrder = table.Column<int>(type: "INTEGER", nullable: true),
                    FiscalizationSequence = table.Column<int>(type: "INTEGER", nullable: false),
                    VATConfirmationStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    VoidStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    RefInvoiceStorage = table.Column<int>(type: "INTEGER", nullable: true),
                    RefInvoiceNumber = table.Column<string>(type: "TEXT", nullable: false),
                    RefInvoiceInternalNumber = table.Column<string>(type: "TEXT", nullable: false),
                    RefInvoiceBusinessPremiseId = table.Column<string>(type: "TEXT", nullable: false),
                    RefInvoiceElectroniceDeviceId = table.Column<string>(type: "TEXT", nullable: false),
                    RefInvoiceYear = table.Column<int>(type: "INTEGER", nullable: true),
                    RefInvoiceBookNumber = table.Column<string>(type: "TEXT", nullable: false),
                    RefInvoiceIssueDateTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RefSalesBookInvoiceNumber = table.Column<string>(type: "TEXT", nullable: false),
                    RefSalesBookSetNumber = table.Column<string>(type: "TEXT", nullable: false),
                    RefSalesBookSerialNumber = table.Column<string>(type: "TEXT", nullable: false),
                    RefSalesBookInvoiceDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    IsFiscalInvoice = table.Column<bool>(type: "INTEGER", nullable: false),
                    RegisterSynced = table.Column<DateTime>(type: "TEXT", nullable: true),
                    RegisterId = table.Column<string>(type: "TEXT", nullable: false),
                    RegisterCode = table.Column<string>(type: "TEXT", nullable: false),
                    RegisterNumber = table.Column<string>(type: "TEXT", nullable: false),
                    RegisterTempNumber = table.Column<string>(type: "TEXT", nullable: false),
                    RegisterYear = table.Column<int>(type: "INTEGER", nullable: true),
                    RegisterValue = table.Column<double>(type: "REAL", nullable: true),
                    RegisterSyncRequired = table.Column<bool>(type: "INTEGER", nullable: false),
                    HasLoyalityCard = table.Column<bool>(type: "INTEGER", nullable: false),
                    LoyalityStartingBalance = table.Column<double>(type: "REAL", nullable: false),
                    LoyalityNewBalance = table.Column<double>(type: "REAL", nullable: false),
                    UsedCredit = table.Column<double>(type: "REAL", nullable: false),
                    LoyalityPointsUnsynchronized = table.Column<bool>(type: "INTEGER", nullable: false),
                    InvoiceStatus = table.Column<int>(type: "INTEGER", nullable: true),
                    SynchronizationStatus = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // Invoices is keyed by Id alone. InternalInvoiceNumber, InvoiceNumber and Year
                    // carry no unique constraint, so the database does not stop two invoices
                    // sharing a number. Customer details, the Ref columns and the Register columns
                    // are plain columns of this row with no foreign keys, so nothing checks them
                    // against other tables. Most text columns are NOT NULL, while totals,
                    // discounts, dates, InvoiceStatus and SynchronizationStatus are nullable.
                    table.PrimaryKey("PK_Invoices", x => x.Id);
                });

            // PosHardware stands alone. Apart from Id and DeviceName every column is nullable, so
            // a row fills only the connection columns it needs, such as IP and Port, SerialPort or
            // PrinterName, and Settings holds free TEXT.
            migrationBuilder.CreateTable(
                name: "PosHardware",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    DeviceName = table.Column<string>(type: "TEXT", nullable: false),
                    DeviceType = table.Column<int>(type: "INTEGER", nullable: true),
                    DeviceInterface = table.Column<int>(type: "INTEGER", nullable: true),
                    IP = table.Column<string>(type: "TEXT", nullable: true),
                    Port = table.Column<int>(type: "INTEGER", nullable: true),
                    PlatformInterface = table.Column<string>(type: "TEXT", nullable: true),
                    SerialPort = table.Column<string>(type: "TEXT", nullable: true),
                    PrinterName = table.Column<string>(type: "TEXT", nullable: true),
                    TypeId = table.Column<string>(type: "TEXT", nullable: true),
                    PrinterDriverId = table.Column<int>(type: "INTEGER", nullable: true),
                    Settings = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Keyed by Id only. No index keeps DeviceName unique, so two devices may share
                    // a name.
                    table.PrimaryKey("PK_PosHardware", x => x.Id);
                });

            // PosParameter stores Name and Value pairs with optional CompanyId, BuisnessPremiseId
            // and ElectronicDeviceId columns. Value is nullable, and the column names stand as
            // written, including BuisnessPremiseId.
            migrationBuilder.CreateTable(
                name: "PosParameter",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: true),
                    CompanyId = table.Column<string>(type: "TEXT", nullable: true),
                    BuisnessPremiseId = table.Column<string>(type: "TEXT", nullable: true),
                    ElectronicDeviceId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Only Id is unique. No index covers Name together with its scope columns, so
                    // the same Name may be stored more than once for one scope.
                    table.PrimaryKey("PK_PosParameter", x => x.Id);
                });

            // FURSLog rows hold the company, device and premise ids, the request text and the
            // reply fields as NOT NULL TEXT. InvoiceId is nullable, so a row can exist with no
            // invoice. When, the invoice figures and DurationMsec may be NULL.
            migrationBuilder.CreateTable(
                name: "FURSLog",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    InvoiceId = table.Column<string>(type: "TEXT", nullable: true),
                    CompanyId = table.Column<string>(type: "TEXT", nullable: false),
                    ElectronicDeviceId = table.Column<string>(type: "TEXT", nullable: false),
                    BuisnessPremiseId = table.Column<string>(type: "TEXT", nullable: false),
                    VATNumber = table.Column<string>(type: "TEXT", nullable: false),
                    When = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Test = table.Column<bool>(type: "INTEGER", nullable: false),
                    InternalInvoiceNumber = table.Column<string>(type: "TEXT", nullable: false),
                    InvoiceZOI = table.Column<string>(type: "TEXT", nullable: false),
                    InvoiceEOR = table.Column<string>(type: "TEXT", nullable: false),
                    InvoiceYear = table.Column<int>(type: "INTEGER", nullable: true),
                    InvoiceNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    InvoiceDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    InvoiceAmount = table.Column<double>(type: "REAL", nullable: true),
                    ErrorCode = table.Column<string>(type: "TEXT", nullable: false),
                    ErrorMessage = table.Column<string>(type: "TEXT", nullable: false),
                    RequestJson = table.Column<string>(type: "TEXT", nullable: false),
                    MessageId = table.Column<string>(type: "TEXT", nullable: false),
                    OperatorVATNumber = table.Column<string>(type: "TEXT", nullable: false),
                    DurationMsec = table.Column<double>(type: "REAL", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_FURSLog", x => x.Id);
                    // Unlike the other invoice children, no onDelete is given here, so deleting an
                    // invoice never removes its FURSLog rows. With foreign keys enforced, deleting
                    // an invoice that rows still point to is refused. Rows with a NULL InvoiceId
                    // are unaffected.
                    table.ForeignKey(
                        name: "FK_FURSLog_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id");
                });

            // InvoiceChanges needs an InvoiceId, a Sequence and a ChangeTime on every row, unlike
            // the nullable dates elsewhere. Amount may be NULL, and Confirmed is stored as INTEGER
            // 0 or 1.
            migrationBuilder.CreateTable(
                name: "InvoiceChanges",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    PaymentId = table.Column<string>(type: "TEXT", nullable: false),
                    PaymentMethod = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Amount = table.Column<double>(type: "REAL", nullable: true),
                    Sequence = table.Column<int>(type: "INTEGER", nullable: false),
                    Reason = table.Column<string>(type: "TEXT", nullable: false),
                    Tag = table.Column<string>(type: "TEXT", nullable: false),
                    CardNumber = table.Column<string>(type: "TEXT", nullable: false),
                    ChangeTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Confirmed = table.Column<bool>(type: "INTEGER", nullable: false),
                    InvoiceId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InvoiceChanges", x => x.Id);
                    // Cascade: deleting an invoice deletes its change rows.
                    table.ForeignKey(
                        name: "FK_InvoiceChanges_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // InvoiceId is nullable here, unlike most invoice children, so an item row may exist
            // without an invoice. CompoundId points at another row of this same table, which lets
            // items nest under a parent item. The price and value columns, including SalePrice1 to
            // SalePrice9, are nullable REAL, so any of them may be missing on a row. The mode,
            // source and flag columns are required.
            migrationBuilder.CreateTable(
                name: "InvoiceItems",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    InvoiceId = table.Column<string>(type: "TEXT", nullable: true),
                    ConsecutiveNr = table.Column<int>(type: "INTEGER", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    MeasurementUnit = table.Column<string>(type: "TEXT", nullable: false),
                    ItemCode = table.Column<string>(type: "TEXT", nullable: false),
                    WarehouseId = table.Column<string>(type: "TEXT", nullable: false),
                    ItemPriceSource = table.Column<int>(type: "INTEGER", nullable: false),
                    ItemDiscountSource = table.Column<int>(type: "INTEGER", nullable: false),
                    Quantity = table.Column<double>(type: "REAL", nullable: true),
                    VATRateId = table.Column<string>(type: "TEXT", nullable: false),
                    ItemPrice = table.Column<double>(type: "REAL", nullable: true),
                    PricelistItemPrice = table.Column<double>(type: "REAL", nullable: true),
                    PricelistItemDiscount = table.Column<double>(type: "REAL", nullable: true),
                    ForcedPriceList = table.Column<string>(type: "TEXT", nullable: false),
                    ItemPriceCalculationDescription = table.Column<string>(type: "TEXT", nullable: false),
                    ItemDiscountCalculationDescription = table.Column<string>(type: "TEXT", nullable: false),
                    BasePrice = table.Column<double>(type: "REAL", nullable: true),
                    BaseValue = table.Column<double>(type: "REAL", nullable: true),
                    Price = table.Column<double>(type: "REAL", nullable: true),
                    Value = table.Column<double>(type: "REAL", nullable: true),
                    BasePriceWithoutVAT = table.Column<double>(type: "REAL", nullable: true),
                    BaseValueWithoutVAT = table.Column<double>(type: "REAL", nullable: true),
                    PriceWithoutVAT = table.Column<double>(type: "REAL", nullable: true),
                    ValueWithoutVAT = table.Column<double>(type: "REAL", nullable: true),
                    DiscountInAmount = table.Column<double>(type: "REAL", nullable: true),
                    DiscountPercent = table.Column<double>(type: "REAL", nullable: true),
                    DiscountPercent2 = table.Column<double>(type: "REAL", nullable: true),
                    DiscountPercentHead = table.Column<double>(type: "REAL", nullable: true),
                    DefaultPrice = table.Column<double>(type: "REAL", nullable: true),
                    Description = table.Column<string>(type: "TEXT", nullable: false),
                    SerialNumber = table.Column<string>(type: "TEXT", nullable: false),
                    BatchNumber = table.Column<string>(type: "TEXT", nullable: false),
                    SerialNumberMode = table.Column<int>(type: "INTEGER", nullable: false),
                    BatchNumberMode = table.Column<int>(type: "INTEGER", nullable: false),
                    VATBase = table.Column<double>(type: "REAL", nullable: true),
                    VATAmount = table.Column<double>(type: "REAL", nullable: true),
                    VATRate = table.Column<double>(type: "REAL", nullable: true),
                    CompoundId = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<string>(type: "TEXT", nullable: false),
                    VoucherType = table.Column<int>(type: "INTEGER", nullable: false),
                    AdvanceId = table.Column<string>(type: "TEXT", nullable: true),
                    AdvanceNumber = table.Column<string>(type: "TEXT", nullable: false),
                    AdvanceYear = table.Column<int>(type: "INTEGER", nullable: true),
                    SmallAdjustmentItemPrice = table.Column<double>(type: "REAL", nullable: true),
                    SmallAdjustmentItemPriceSource = table.Column<int>(type: "INTEGER", nullable: false),
                    SmallAdjustmentVATRateId = table.Column<string>(type: "TEXT", nullable: false),
                    ConnectedDocumentType = table.Column<int>(type: "INTEGER", nullable: true),
                    ConnectedDocumentYear = table.Column<int>(type: "INTEGER", nullable: true),
                    ConnectedDocumentConsecutiveNr = table.Column<int>(type: "INTEGER", nullable: true),
                    ConnectedDocumentNumber = table.Column<string>(type: "TEXT", nullable: false),
                    IsLoyalityBenefit = table.Column<bool>(type: "INTEGER", nullable: false),
                    IsCommissionItem = table.Column<bool>(type: "INTEGER", nullable: false),
                    EAN = table.Column<string>(type: "TEXT", nullable: false),
                    SalePrice1 = table.Column<double>(type: "REAL", nullable: true),
                    SalePrice2 = table.Column<double>(type: "REAL", nullable: true),
                    SalePrice3 = table.Column<double>(type: "REAL", nullable: true),
                    SalePrice4 = table.Column<double>(type: "REAL", nullable: true),
                    SalePrice5 = table.Column<double>(type: "REAL", nullable: true),
                    SalePrice6 = table.Column<double>(type: "REAL", nullable: true),
                    SalePrice7 = table.Column<double>(type: "REAL", nullable: true),
                    SalePrice8 = table.Column<double>(type: "REAL", nullable: true),
                    SalePrice9 = table.Column<double>(type: "REAL", nullable: true),
                    PurchasePrice = table.Column<double>(type: "REAL", nullable: true),
                    ReturnFee = table.Column<double>(type: "REAL", nullable: true),
                    PrintOnIssueNote = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InvoiceItems", x => x.Id);
                    // Self-reference with cascade: deleting an item deletes every item whose
                    // CompoundId names it, and SQLite repeats this down the chain, so removing a
                    // top item removes its whole subtree. A NULL CompoundId marks an item with no
                    // parent.
                    table.ForeignKey(
                        name: "FK_InvoiceItems_InvoiceItems_CompoundId",
                        column: x => x.CompoundId,
                        principalTable: "InvoiceItems",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting an invoice deletes its items, and the self-reference then deletes
                    // any nested items as well.
                    table.ForeignKey(
                        name: "FK_InvoiceItems_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // InvoicePayments requires an InvoiceId and every TEXT column, while Amount and
            // AutoPayments may be NULL. RefferenceId is the column name as it stands.
            migrationBuilder.CreateTable(
                name: "InvoicePayments",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    InvoiceId = table.Column<string>(type: "TEXT", nullable: false),
                    PaymentMethod = table.Column<string>(type: "TEXT", nullable: false),
                    Amount = table.Column<double>(type: "REAL", nullable: true),
                    TerminalId = table.Column<string>(type: "TEXT", nullable: false),
                    EcrId = table.Column<string>(type: "TEXT", nullable: false),
                    TransactionId = table.Column<string>(type: "TEXT", nullable: false),
                    RefferenceId = table.Column<string>(type: "TEXT", nullable: false),
                    CardNumber = table.Column<string>(type: "TEXT", nullable: false),
                    AutoPayments = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InvoicePayments", x => x.Id);
                    // Cascade: payment rows are deleted with their invoice.
                    table.ForeignKey(
                        name: "FK_InvoicePayments_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // This log table differs from the two in V0_MissingTables. It names the column
            // RefferenceId where they use ReferenceId, and it has no MerchantSlip or
            // AutorizationCode. Code that reads several log tables must use each table's own
            // column names.
            migrationBuilder.CreateTable(
                name: "InvoicePosTerminalLogs",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CardName = table.Column<string>(type: "TEXT", nullable: false),
                    PaymentVoid = table.Column<string>(type: "TEXT", nullable: false),
                    TransactionId = table.Column<string>(type: "TEXT", nullable: false),
                    RefferenceId = table.Column<string>(type: "TEXT", nullable: false),
                    PosRequest = table.Column<string>(type: "TEXT", nullable: false),
                    PosResponse = table.Column<string>(type: "TEXT", nullable: false),
                    Cashier = table.Column<string>(type: "TEXT", nullable: false),
                    Slip = table.Column<string>(type: "TEXT", nullable: false),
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
                    InvoiceId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InvoicePosTerminalLogs", x => x.Id);
                    // Cascade: terminal log rows are deleted with their invoice.
                    table.ForeignKey(
                        name: "FK_InvoicePosTerminalLogs_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Same shape as DeliveryNotePrintCopies in V0_MissingTables, but tied to an invoice.
            // InvoiceId is required; CopyNumber and CreatedDate may be NULL.
            migrationBuilder.CreateTable(
                name: "InvoicePrintCopies",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: false),
                    CopyNumber = table.Column<int>(type: "INTEGER", nullable: true),
                    CreatedDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    InvoiceId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_InvoicePrintCopies", x => x.Id);
                    // Cascade: print copies are deleted with their invoice.
                    table.ForeignKey(
                        name: "FK_InvoicePrintCopies_Invoices_InvoiceId",
                        column: x => x.InvoiceId,
                        principalTable: "Invoices",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Indexes come after all tables. Each foreign-key column gets one, because SQLite does
            // not add them by itself; they serve lookups of children by invoice and the searches
            // that cascade deletes run. This index also holds the FURSLog rows whose InvoiceId is
            // NULL.
            migrationBuilder.CreateIndex(
                name: "IX_FURSLog_InvoiceId",
                table: "FURSLog",
                column: "InvoiceId");

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceChanges_InvoiceId",
                table: "InvoiceChanges",
                column: "InvoiceId");

            // PaymentMethod and Tag are indexed on their own, not together with InvoiceId, so
            // changes can be found by those values across all invoices.
            migrationBuilder.CreateIndex(
                name: "IX_InvoiceChanges_PaymentMethod",
                table: "InvoiceChanges",
                column: "PaymentMethod");

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceChanges_Tag",
                table: "InvoiceChanges",
                column: "Tag");

            // Lets the self-referencing cascade and queries for an item's children find rows by
            // CompoundId without scanning the table.
            migrationBuilder.CreateIndex(
                name: "IX_InvoiceItems_CompoundId",
                table: "InvoiceItems",
                column: "CompoundId");

            // ConsecutiveNr is indexed alone and is not unique, so the database does not stop two
            // items of one invoice sharing a number.
            migrationBuilder.CreateIndex(
                name: "IX_InvoiceItems_ConsecutiveNr",
                table: "InvoiceItems",
                column: "ConsecutiveNr");

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceItems_InvoiceId",
                table: "InvoiceItems",
                column: "InvoiceId");

            // ItemCode and WarehouseId get separate non-unique indexes for finding item rows by
            // code or warehouse across invoices.
            migrationBuilder.CreateIndex(
                name: "IX_InvoiceItems_ItemCode",
                table: "InvoiceItems",
                column: "ItemCode");

            migrationBuilder.CreateIndex(
                name: "IX_InvoiceItems_WarehouseId",
                table: "InvoiceItems",
                column: "WarehouseId");

            migrationBuilder.CreateIndex(
                name: "IX_InvoicePayments_InvoiceId",
                table: "InvoicePayments",
                column: "InvoiceId");

            // Lets payments be found by method across invoices.
            migrationBuilder.CreateIndex(
                name: "IX_InvoicePayments_PaymentMethod",
                table: "InvoicePayments",
                column: "PaymentMethod");

            migrationBuilder.CreateIndex(
                name: "IX_InvoicePosTerminalLogs_InvoiceId",
                table: "InvoicePosTerminalLogs",
                column: "InvoiceId");

            migrationBuilder.CreateIndex(
                name: "IX_InvoicePrintCopies_InvoiceId",
                table: "InvoicePrintCopies",
                column: "InvoiceId");

            // All Invoices indexes below are non-unique. Each covers one column, except the
            // combined status, premise and device index.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_BusinessPremiseId",
                table: "Invoices",
                column: "BusinessPremiseId");

            // CustomerTempId is a required integer, so every invoice has a value in this index.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_CustomerTempId",
                table: "Invoices",
                column: "CustomerTempId");

            migrationBuilder.CreateIndex(
                name: "IX_Invoices_InvoiceStatus",
                table: "Invoices",
                column: "InvoiceStatus");

            // Column order matters. This index serves filters on InvoiceStatus alone, on
            // InvoiceStatus with BusinessPremiseId, or on all three. It does not serve a filter on
            // BusinessPremiseId or ElectronicDeviceId alone; those use their own indexes.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_InvoiceStatus_BusinessPremiseId_ElectronicDeviceId",
                table: "Invoices",
                columns: new[] { "InvoiceStatus", "BusinessPremiseId", "ElectronicDeviceId" });

            migrationBuilder.CreateIndex(
                name: "IX_Invoices_ElectronicDeviceId",
                table: "Invoices",
                column: "ElectronicDeviceId");

            // EOR is NOT NULL TEXT, so every invoice has a value in this index.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_EOR",
                table: "Invoices",
                column: "EOR");

            // InvoiceNumber and Year are indexed separately and without uniqueness, so as far as
            // the database is concerned, two invoices may carry the same number in the same year.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_InvoiceNumber",
                table: "Invoices",
                column: "InvoiceNumber");

            // IssueDateTime is TEXT, so range queries through this index compare text and rely on
            // every value being stored in the same format.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_IssueDateTime",
                table: "Invoices",
                column: "IssueDateTime");

            // RefInvoiceStorage, VoidStatus and Year are integer columns indexed one by one for
            // filtering. RefInvoiceStorage and Year may be NULL.
            migrationBuilder.CreateIndex(
                name: "IX_Invoices_RefInvoiceStorage",
                table: "Invoices",
                column: "RefInvoiceStorage");

            migrationBuilder.CreateIndex(
                name: "IX_Invoices_VoidStatus",
                table: "Invoices",
                column: "VoidStatus");

            migrationBuilder.CreateIndex(
                name: "IX_Invoices_Year",
                table: "Invoices",
                column: "Year");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Down removes every table this schema version creates, so all stored data is lost.
            migrationBuilder.DropTable(
                name: "FURSLog");

            migrationBuilder.DropTable(
                name: "InvoiceChanges");

            // Dropping InvoiceItems as a whole needs no special handling for its reference to
            // itself.
            migrationBuilder.DropTable(
                name: "InvoiceItems");

            migrationBuilder.DropTable(
                name: "InvoicePayments");

            migrationBuilder.DropTable(
                name: "InvoicePosTerminalLogs");

            migrationBuilder.DropTable(
                name: "InvoicePrintCopies");

            // PosHardware and PosParameter have no relations, so they could be dropped at any
            // point in this sequence.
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
