/*
 * Creates the first SQLite schema for the program's master data through EF Core's
 * MigrationBuilder: items, item groups, VAT items and rates, price lists, discounts, legal
 * persons, cashiers, payment cards, countries, postal numbers, reports, presets and parameters. Up
 * first creates every table with a single required text primary key and declares the few foreign
 * keys inside each table's constraints block. It then adds all secondary indexes, after every
 * table they name already exists. Column types follow SQLite storage classes: strings, decimals
 * and DateTimes are written as TEXT, bools and ints as INTEGER, and the item image as BLOB. Tables
 * that others point at are created before the tables holding the reference.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace miteRen.CodeTableMigrations.Migrations
{
    public partial class V1
    {
        /// <summary>
        /// Creates the tables that Down drops. LegalPerson refers to LegalPersonType, which V2
        /// creates; SQLite accepts a reference to a table made later.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column here is NOT NULL and none has a default, so each insert must supply Id,
            // Name, Schema and Active. SQLite has no boolean type, so Active is kept as INTEGER 0
            // or 1.
            migrationBuilder.CreateTable(
                name: "ButtonSchema",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Schema = table.Column<string>(type: "TEXT", nullable: false),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Keys are plain text compared with SQLite's default binary collation, so "a1"
                    // and "A1" are two different rows. The application must supply the Id because
                    // nothing generates it.
                    table.PrimaryKey("PK_ButtonSchema", x => x.Id);
                });

            // Password, Pin and Rfid are nullable, so a cashier row can lack any of these sign-in
            // values. VatNumber is NOT NULL even when HasSIVatNumber is 0, so callers must still
            // store a non-null string.
            migrationBuilder.CreateTable(
                name: "Cashier",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Password = table.Column<string>(type: "TEXT", nullable: true),
                    Pin = table.Column<string>(type: "TEXT", nullable: true),
                    Rfid = table.Column<string>(type: "TEXT", nullable: true),
                    Supervisor = table.Column<bool>(type: "INTEGER", nullable: false),
                    HasSIVatNumber = table.Column<bool>(type: "INTEGER", nullable: false),
                    VatNumber = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Single text primary key. Pin and Rfid get their own unique indexes further
                    // down, after all tables are created.
                    table.PrimaryKey("PK_Cashier", x => x.Id);
                });

            // Links a compound to one of its components by two required text ids with no foreign
            // keys. Neither id is checked against any table, so deleting either side leaves these
            // rows in place. Amount is a decimal written as TEXT.
            migrationBuilder.CreateTable(
                name: "ComponentItem",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    CompoundId = table.Column<string>(type: "TEXT", nullable: false),
                    ComponentId = table.Column<string>(type: "TEXT", nullable: false),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key is the row's own Id, not the CompoundId and ComponentId
                    // pair. The schema therefore accepts the same component twice under one
                    // compound.
                    table.PrimaryKey("PK_ComponentItem", x => x.Id);
                });

            // Country rows carry an EU flag stored as INTEGER 0 or 1 and a required Abbreviation,
            // with nothing enforcing its length or uniqueness.
            migrationBuilder.CreateTable(
                name: "Country",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Abbreviation = table.Column<string>(type: "TEXT", nullable: false),
                    EU = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Primary key on the text Id. The indexes on Id and Name are added after all
                    // tables exist.
                    table.PrimaryKey("PK_Country", x => x.Id);
                });

            // Every range bound is a required TEXT column. If a From/To bound is compared in SQL,
            // the comparison is lexical, so "A10" sorts before "A9". ThresholdQuantity and
            // DiscountPercent are decimals written as TEXT. In SQL they compare as strings, so
            // "10" < "9"; numeric comparisons need the values loaded back into decimal first.
            migrationBuilder.CreateTable(
                name: "Discount",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    GroupId = table.Column<string>(type: "TEXT", nullable: false),
                    LegalPersonFrom = table.Column<string>(type: "TEXT", nullable: false),
                    LegalPersonTo = table.Column<string>(type: "TEXT", nullable: false),
                    ItemFrom = table.Column<string>(type: "TEXT", nullable: false),
                    ItemTo = table.Column<string>(type: "TEXT", nullable: false),
                    GroupFrom = table.Column<string>(type: "TEXT", nullable: false),
                    GroupTo = table.Column<string>(type: "TEXT", nullable: false),
                    SuperGroupFrom = table.Column<string>(type: "TEXT", nullable: false),
                    SuperGroupTo = table.Column<string>(type: "TEXT", nullable: false),
                    BrandGroupFrom = table.Column<string>(type: "TEXT", nullable: false),
                    BrandGroupTo = table.Column<string>(type: "TEXT", nullable: false),
                    Description = table.Column<string>(type: "TEXT", nullable: false),
                    ThresholdQuantity = table.Column<decimal>(type: "TEXT", nullable: false),
                    DiscountPercent = table.Column<decimal>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Text primary key. No column of this table is a foreign key, so GroupId and
                    // the range bounds are not checked against other tables.
                    table.PrimaryKey("PK_Discount", x => x.Id);
                });

            // Unlike Discount, DiscountPercent is nullable here, so readers must handle a row with
            // a threshold but no percent. DateFrom is a nullable DateTime stored as TEXT, and null
            // means no start date was recorded.
            migrationBuilder.CreateTable(
                name: "Discount2",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    DiscountLegalPerson = table.Column<string>(type: "TEXT", nullable: false),
                    DiscountItem = table.Column<string>(type: "TEXT", nullable: false),
                    DateFrom = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ThresholdQuantity = table.Column<decimal>(type: "TEXT", nullable: false),
                    DiscountPercent = table.Column<decimal>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Text primary key. DiscountLegalPerson and DiscountItem are plain text with
                    // no foreign key behind them.
                    table.PrimaryKey("PK_Discount2", x => x.Id);
                });

            // DateFrom and DateTo are both nullable, so a group may be open-ended on either side.
            // PriceSegmentId is required text but has no foreign key to PriceSegment, so any
            // string is accepted. The four bool flags are INTEGER 0 or 1.
            migrationBuilder.CreateTable(
                name: "DiscountGroup",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    SpecialOffer = table.Column<bool>(type: "INTEGER", nullable: false),
                    DateFrom = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DateTo = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DiableManualItemDiscount = table.Column<bool>(type: "INTEGER", nullable: false),
                    IgrnoreIfNormalPriceIsBetter = table.Column<bool>(type: "INTEGER", nullable: false),
                    PriceFromLegalPersonPricelistIsValid = table.Column<bool>(type: "INTEGER", nullable: false),
                    DiscountFromLegalPersonPricelistIsValid = table.Column<bool>(type: "INTEGER", nullable: false),
                    PriceSegmentId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Text primary key. LegalPerson.DiscountGroupId refers to these ids only by
                    // value; no constraint links the two tables.
                    table.PrimaryKey("PK_DiscountGroup", x => x.Id);
                });

            // Maps a Code to a CodeEAN together with a Quantity, a decimal kept as TEXT. Only Code
            // gets an index below, so searching by CodeEAN scans the table.
            migrationBuilder.CreateTable(
                name: "EANCode",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Code = table.Column<string>(type: "TEXT", nullable: false),
                    CodeEAN = table.Column<string>(type: "TEXT", nullable: false),
                    Quantity = table.Column<decimal>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Text primary key. Code is indexed separately and is not unique, so several
                    // EAN rows can share one Code.
                    table.PrimaryKey("PK_EANCode", x => x.Id);
                });

            // All four ids are required text and none is a foreign key. An item must therefore
            // carry a group, brand group and super group value, even if those ids match nothing.
            migrationBuilder.CreateTable(
                name: "ItemDiscount",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    ItemId = table.Column<string>(type: "TEXT", nullable: false),
                    GroupId = table.Column<string>(type: "TEXT", nullable: false),
                    BrandGroupId = table.Column<string>(type: "TEXT", nullable: false),
                    SuperGroupId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Text primary key for the per-item discount classification row.
                    table.PrimaryKey("PK_ItemDiscount", x => x.Id);
                });

            // Active and Deleted are separate INTEGER flags. A row flagged Deleted stays in the
            // table, so Item rows that reference it through Item.Group still resolve.
            migrationBuilder.CreateTable(
                name: "ItemGroup",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false),
                    Deleted = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Item.Group references this Id. When the database enforces foreign keys, an
                    // ItemGroup row must exist before an Item names it, and it cannot be deleted
                    // while an Item still points at it.
                    table.PrimaryKey("PK_ItemGroup", x => x.Id);
                });

            // Each parameter is scoped by CompanyId, ElectronicDeviceId, BuisnessPremiseId and
            // UserId, all required text. No unique index covers Name plus these scope columns, so
            // the schema allows the same Name twice in one scope. ViewMode is a nullable int.
            migrationBuilder.CreateTable(
                name: "Parameter",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false),
                    CompanyId = table.Column<string>(type: "TEXT", nullable: false),
                    ElectronicDeviceId = table.Column<string>(type: "TEXT", nullable: false),
                    BuisnessPremiseId = table.Column<string>(type: "TEXT", nullable: false),
                    UserId = table.Column<string>(type: "TEXT", nullable: false),
                    ViewMode = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // Text primary key. It is the only key this table has; the scope columns are
                    // not indexed.
                    table.PrimaryKey("PK_Parameter", x => x.Id);
                });

            // Type and InputSequence are ints and IsCash is a bool, all stored as INTEGER.
            // PaymentCardID is a separate required text column next to Id, and only Id and Name
            // are indexed below.
            migrationBuilder.CreateTable(
                name: "PaymentCards",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    PaymentCardID = table.Column<string>(type: "TEXT", nullable: false),
                    TypeName = table.Column<string>(type: "TEXT", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    PosConnectionKeywords = table.Column<string>(type: "TEXT", nullable: false),
                    CardNumber = table.Column<string>(type: "TEXT", nullable: false),
                    IsCash = table.Column<bool>(type: "INTEGER", nullable: false),
                    InputSequence = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Text primary key. A unique index on the same Id and a non-unique one on Name
                    // follow after all tables exist.
                    table.PrimaryKey("PK_PaymentCards", x => x.Id);
                });

            // Holds a report definition as text in Json, plus three int columns: CharWidth,
            // PaperType and ReportType. All columns are required.
            migrationBuilder.CreateTable(
                name: "PosReport",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    CharWidth = table.Column<int>(type: "INTEGER", nullable: false),
                    PaperType = table.Column<int>(type: "INTEGER", nullable: false),
                    Json = table.Column<string>(type: "TEXT", nullable: false),
                    ReportType = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Text primary key. This table has no secondary indexes.
                    table.PrimaryKey("PK_PosReport", x => x.Id);
                });

            // CountryCode and CountryAbbreviation are copied text values with no foreign key to
            // Country. The pair Code plus CountryCode is made unique by an index further down.
            migrationBuilder.CreateTable(
                name: "PostalNumber",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Code = table.Column<string>(type: "TEXT", nullable: false),
                    City = table.Column<string>(type: "TEXT", nullable: false),
                    CodeUser = table.Column<string>(type: "TEXT", nullable: false),
                    CountryCode = table.Column<string>(type: "TEXT", nullable: false),
                    CountryAbbreviation = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Text primary key. Uniqueness of a postal code within a country comes from
                    // the composite index, not from this key.
                    table.PrimaryKey("PK_PostalNumber", x => x.Id);
                });

            // Stores a named preset as one required text column. Name is indexed but not unique,
            // so two presets may share a name.
            migrationBuilder.CreateTable(
                name: "PresetView",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Preset = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Text primary key for preset views.
                    table.PrimaryKey("PK_PresetView", x => x.Id);
                });

            // StartDate and EndDate are nullable DateTimes stored as TEXT, so a price list may
            // have no bound on either side. DiscountsToZero is an INTEGER flag.
            migrationBuilder.CreateTable(
                name: "PriceList",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    DiscountsToZero = table.Column<bool>(type: "INTEGER", nullable: false),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // PriceListItem.PriceListId cascades from this key, so deleting a price list
                    // also deletes all of its items.
                    table.PrimaryKey("PK_PriceList", x => x.Id);
                });

            // Assigns a main price list and a special-offer price list to a legal person by id
            // only. None of the three ids is a foreign key, and nothing limits a legal person to
            // one row.
            migrationBuilder.CreateTable(
                name: "PriceListLegalPerson",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    LegalPersonId = table.Column<string>(type: "TEXT", nullable: false),
                    MainPriceListId = table.Column<string>(type: "TEXT", nullable: false),
                    SpecilOfferPriceListId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Text primary key. LegalPersonId gets a non-unique index below for lookups.
                    table.PrimaryKey("PK_PriceListLegalPerson", x => x.Id);
                });

            // Guid is a separate required text column next to Id. IsDefault is an INTEGER flag,
            // and nothing in the schema limits it to one row.
            migrationBuilder.CreateTable(
                name: "PriceSegment",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Guid = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    IsDefault = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    // Text primary key. DiscountGroup.PriceSegmentId and
                    // LegalPerson.PriceSegmentId refer to it by value only.
                    table.PrimaryKey("PK_PriceSegment", x => x.Id);
                });

            // Holds only an id and name. The actual percentages live in VatItemRate rows keyed by
            // VatItemId, so one VAT item can have several rates over time, told apart by
            // StartDate.
            migrationBuilder.CreateTable(
                name: "VatItem",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Item.VATRateId and VatItemRate.VatItemId both reference this key. The first
                    // blocks deletes while referenced; the second cascades.
                    table.PrimaryKey("PK_VatItem", x => x.Id);
                });

            // Address, contact and tax fields are all required text, so callers must store a value
            // even when none is known. Discount is a required decimal, while Discount2 and
            // Discount3 are nullable. DiscountGroupId is required, but PriceSegmentId and
            // ActionPriceSegmentId are optional. None of these ids is a foreign key.
            migrationBuilder.CreateTable(
                name: "LegalPerson",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Address = table.Column<string>(type: "TEXT", nullable: false),
                    StreetNumber = table.Column<string>(type: "TEXT", nullable: false),
                    PostCode = table.Column<string>(type: "TEXT", nullable: false),
                    City = table.Column<string>(type: "TEXT", nullable: false),
                    CountryCode = table.Column<string>(type: "TEXT", nullable: false),
                    VatNumber = table.Column<string>(type: "TEXT", nullable: false),
                    RegistrationNumber = table.Column<string>(type: "TEXT", nullable: false),
                    IdentificationNumber = table.Column<string>(type: "TEXT", nullable: false),
                    IBANNumber = table.Column<string>(type: "TEXT", nullable: false),
                    PhoneNumber = table.Column<string>(type: "TEXT", nullable: false),
                    GSM = table.Column<string>(type: "TEXT", nullable: false),
                    EMail = table.Column<string>(type: "TEXT", nullable: false),
                    VATLiability = table.Column<int>(type: "INTEGER", nullable: false),
                    Discount = table.Column<decimal>(type: "TEXT", nullable: false),
                    GroupDiscount = table.Column<string>(type: "TEXT", nullable: true),
                    LoyalityCardNumber = table.Column<string>(type: "TEXT", nullable: true),
                    LoyalityCardValid = table.Column<bool>(type: "INTEGER", nullable: false),
                    PaymentInDays = table.Column<int>(type: "INTEGER", nullable: true),
                    Discount2 = table.Column<decimal>(type: "TEXT", nullable: true),
                    Discount3 = table.Column<decimal>(type: "TEXT", nullable: true),
                    AccountingBookGroupId = table.Column<string>(type: "TEXT", nullable: true),
                    ClerkId = table.Column<string>(type: "TEXT", nullable: true),
                    PriceSegmentId = table.Column<string>(type: "TEXT", nullable: true),
                    ActionPriceSegmentId = table.Column<string>(type: "TEXT", nullable: true),
                    DiscountGroupId = table.Column<string>(type: "TEXT", nullable: false),
                    LastSyncTime = table.Column<DateTime>(type: "TEXT", nullable: true),
                    TypeId = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Text primary key. TypeId is the only column of this table backed by a
                    // foreign key.
                    table.PrimaryKey("PK_LegalPerson", x => x.Id);
                    // With cascade, deleting a LegalPersonType deletes every LegalPerson whose
                    // TypeId matches. TypeId is nullable, so a row with null TypeId is neither
                    // checked against LegalPersonType nor removed.
                    table.ForeignKey(
                        name: "FK_LegalPerson_LegalPersonType_TypeId",
                        column: x => x.TypeId,
                        principalTable: "LegalPersonType",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Five optional threshold pairs allow quantity breaks. For example, ThresholdQuantity1
            // = 10 with ThresholdQuantityPrice1 = 9.50 records a price for 10 or more units. Each
            // value is a decimal stored as TEXT. ItemCode is indexed but not a foreign key, so its
            // value is not checked against Item.
            migrationBuilder.CreateTable(
                name: "PriceListItem",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    ItemCode = table.Column<string>(type: "TEXT", nullable: false),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    EndDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    SellingPrice = table.Column<decimal>(type: "TEXT", nullable: true),
                    SellingPriceWithoutVAT = table.Column<decimal>(type: "TEXT", nullable: true),
                    DiscountPercent = table.Column<decimal>(type: "TEXT", nullable: true),
                    DiscountPercentToZero = table.Column<bool>(type: "INTEGER", nullable: true),
                    HasDiscount = table.Column<bool>(type: "INTEGER", nullable: false),
                    ThresholdQuantity1 = table.Column<decimal>(type: "TEXT", nullable: true),
                    ThresholdQuantityPrice1 = table.Column<decimal>(type: "TEXT", nullable: true),
                    ThresholdQuantity2 = table.Column<decimal>(type: "TEXT", nullable: true),
                    ThresholdQuantityPrice2 = table.Column<decimal>(type: "TEXT", nullable: true),
                    ThresholdQuantity3 = table.Column<decimal>(type: "TEXT", nullable: true),
                    ThresholdQuantityPrice3 = table.Column<decimal>(type: "TEXT", nullable: true),
                    ThresholdQuantity4 = table.Column<decimal>(type: "TEXT", nullable: true),
                    ThresholdQuantityPrice4 = table.Column<decimal>(type: "TEXT", nullable: true),
                    ThresholdQuantity5 = table.Column<decimal>(type: "TEXT", nullable: true),
                    ThresholdQuantityPrice5 = table.Column<decimal>(type: "TEXT", nullable: true),
                    PriceListId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // Text primary key. Rows are owned by their PriceList through the cascading
                    // key below.
                    table.PrimaryKey("PK_PriceListItem", x => x.Id);
                    // Cascade delete: removing a PriceList removes its PriceListItem rows.
                    // PriceListId is NOT NULL, so every item belongs to exactly one list.
                    table.ForeignKey(
                        name: "FK_PriceListItem_PriceList_PriceListId",
                        column: x => x.PriceListId,
                        principalTable: "PriceList",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Group and VATRateId are the only columns tied to other tables. Type,
            // MeasurementUnit, Supplier and the five DiscountGroup columns are plain text. Image
            // is a nullable BLOB. Money columns are decimals stored as TEXT, so SQL comparisons on
            // them are lexical.
            migrationBuilder.CreateTable(
                name: "Item",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    ComparisonCode = table.Column<string>(type: "TEXT", nullable: true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Name2 = table.Column<string>(type: "TEXT", nullable: false),
                    Barcode = table.Column<string>(type: "TEXT", nullable: true),
                    Image = table.Column<byte[]>(type: "BLOB", nullable: true),
                    SupplierItemCode = table.Column<string>(type: "TEXT", nullable: false),
                    Type = table.Column<string>(type: "TEXT", nullable: true),
                    Group = table.Column<string>(type: "TEXT", nullable: true),
                    MeasurementUnit = table.Column<string>(type: "TEXT", nullable: true),
                    VATRateId = table.Column<string>(type: "TEXT", nullable: true),
                    VoucherClause = table.Column<string>(type: "TEXT", nullable: false),
                    ComparisonId = table.Column<string>(type: "TEXT", nullable: true),
                    SearchName = table.Column<string>(type: "TEXT", nullable: true),
                    MinimalPrice = table.Column<decimal>(type: "TEXT", nullable: true),
                    ItemStatus = table.Column<string>(type: "TEXT", nullable: true),
                    Price = table.Column<decimal>(type: "TEXT", nullable: true),
                    PurchasePrice = table.Column<decimal>(type: "TEXT", nullable: true),
                    DiscountGroup1 = table.Column<string>(type: "TEXT", nullable: false),
                    DiscountGroup2 = table.Column<string>(type: "TEXT", nullable: false),
                    DiscountGroup3 = table.Column<string>(type: "TEXT", nullable: false),
                    DiscountGroup4 = table.Column<string>(type: "TEXT", nullable: false),
                    DiscountGroup5 = table.Column<string>(type: "TEXT", nullable: false),
                    NotInUse = table.Column<bool>(type: "INTEGER", nullable: false),
                    Inventoriable = table.Column<bool>(type: "INTEGER", nullable: false),
                    Consignator = table.Column<string>(type: "TEXT", nullable: true),
                    Supplier = table.Column<string>(type: "TEXT", nullable: true),
                    IsCommissionItem = table.Column<bool>(type: "INTEGER", nullable: false),
                    VoucherType = table.Column<int>(type: "INTEGER", nullable: false),
                    CompoundAmount = table.Column<decimal>(type: "TEXT", nullable: true),
                    DiscountPercent = table.Column<decimal>(type: "TEXT", nullable: false),
                    SerialNumberMode = table.Column<int>(type: "INTEGER", nullable: false),
                    BatchNumberMode = table.Column<int>(type: "INTEGER", nullable: false),
                    PrintOnIssueNote = table.Column<bool>(type: "INTEGER", nullable: false),
                    ReturnFee = table.Column<decimal>(type: "TEXT", nullable: true),
                    LastSyncTime = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Text primary key. Inventory.ItemCode references it, so Item must be created
                    // before Inventory.
                    table.PrimaryKey("PK_Item", x => x.Id);
                    // onDelete is not given, so EF Core uses NoAction. When foreign keys are
                    // enforced, deleting an ItemGroup that an Item still names fails instead of
                    // clearing Item.Group. A null Group is allowed and not checked.
                    table.ForeignKey(
                        name: "FK_Item_ItemGroup_Group",
                        column: x => x.Group,
                        principalTable: "ItemGroup",
                        principalColumn: "Id");
                    // Also NoAction: a VatItem cannot be deleted while an Item's VATRateId points
                    // at it, though its VatItemRate rows would cascade. VATRateId is nullable, so
                    // an item may have no VAT item.
                    table.ForeignKey(
                        name: "FK_Item_VatItem_VATRateId",
                        column: x => x.VATRateId,
                        principalTable: "VatItem",
                        principalColumn: "Id");
                });

            // One row per rate period of a VAT item. Rate and StartDate are both nullable, so
            // readers must handle rows lacking either.
            migrationBuilder.CreateTable(
                name: "VatItemRate",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    VatItemId = table.Column<string>(type: "TEXT", nullable: false),
                    Rate = table.Column<decimal>(type: "TEXT", nullable: true),
                    StartDate = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Text primary key. Rows are owned by their VatItem through the cascading key
                    // below.
                    table.PrimaryKey("PK_VatItemRate", x => x.Id);
                    // Cascade: deleting a VatItem removes all its rate rows. VatItemId is
                    // required, so every rate belongs to some VAT item.
                    table.ForeignKey(
                        name: "FK_VatItemRate_VatItem_VatItemId",
                        column: x => x.VatItemId,
                        principalTable: "VatItem",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Created after Item because its ItemCode column references Item.Id. The quantity
            // columns are nullable decimals stored as TEXT.
            migrationBuilder.CreateTable(
                name: "Inventory",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    ItemCode = table.Column<string>(type: "TEXT", nullable: true),
                    WarehouseCode = table.Column<string>(type: "TEXT", nullable: false),
                    InventoryQuantity = table.Column<decimal>(type: "TEXT", nullable: true),
                    ReservedQuantity = table.Column<decimal>(type: "TEXT", nullable: true),
                    CustomerOrderQuantity = table.Column<decimal>(type: "TEXT", nullable: true),
                    SupplierOrderQuantity = table.Column<decimal>(type: "TEXT", nullable: true),
                    InactiveQuantity = table.Column<decimal>(type: "TEXT", nullable: true),
                    DateChanged = table.Column<DateTime>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // Text primary key. No uniqueness is declared over ItemCode plus
                    // WarehouseCode.
                    table.PrimaryKey("PK_Inventory", x => x.Id);
                    // NoAction with a nullable column: an inventory row may have no item, but when
                    // ItemCode is set it must match an existing Item.Id and blocks that item's
                    // deletion.
                    table.ForeignKey(
                        name: "FK_Inventory_Item_ItemCode",
                        column: x => x.ItemCode,
                        principalTable: "Item",
                        principalColumn: "Id");
                });

            // SQLite treats NULLs as distinct in unique indexes. Any number of cashiers may
            // therefore have no Pin, but two cashiers with the same non-null Pin are rejected.
            migrationBuilder.CreateIndex(
                name: "IX_Cashier_Pin",
                table: "Cashier",
                column: "Pin",
                unique: true);

            // Same rule as Pin: a null Rfid is allowed on many rows, and a repeated non-null Rfid
            // fails the insert or update.
            migrationBuilder.CreateIndex(
                name: "IX_Cashier_Rfid",
                table: "Cashier",
                column: "Rfid",
                unique: true);

            // Together with the CompoundId index below, this lets component links be looked up
            // from either side without a table scan.
            migrationBuilder.CreateIndex(
                name: "IX_ComponentItem_ComponentId",
                table: "ComponentItem",
                column: "ComponentId");

            migrationBuilder.CreateIndex(
                name: "IX_ComponentItem_CompoundId",
                table: "ComponentItem",
                column: "CompoundId");

            migrationBuilder.CreateIndex(
                name: "IX_Country_Id",
                table: "Country",
                column: "Id",
                unique: true);

            // Not unique, so two countries may share a Name. The unique index just above covers Id
            // only.
            migrationBuilder.CreateIndex(
                name: "IX_Country_Name",
                table: "Country",
                column: "Name");

            migrationBuilder.CreateIndex(
                name: "IX_Discount_Id",
                table: "Discount",
                column: "Id");

            migrationBuilder.CreateIndex(
                name: "IX_Discount2_Id",
                table: "Discount2",
                column: "Id");

            migrationBuilder.CreateIndex(
                name: "IX_DiscountGroup_Id",
                table: "DiscountGroup",
                column: "Id");

            // Not unique, so several EAN rows can share one Code, each with its own CodeEAN and
            // Quantity.
            migrationBuilder.CreateIndex(
                name: "IX_EANCode_Code",
                table: "EANCode",
                column: "Code");

            migrationBuilder.CreateIndex(
                name: "IX_EANCode_Id",
                table: "EANCode",
                column: "Id");

            migrationBuilder.CreateIndex(
                name: "IX_Inventory_Id",
                table: "Inventory",
                column: "Id");

            // Not unique, so one item may have many inventory rows, for example one per
            // WarehouseCode. The schema does not stop two rows having the same item and warehouse.
            migrationBuilder.CreateIndex(
                name: "IX_Inventory_ItemCode",
                table: "Inventory",
                column: "ItemCode");

            // Barcode is nullable and this index is not unique, so two items may share a barcode
            // and a lookup can return more than one row.
            migrationBuilder.CreateIndex(
                name: "IX_Item_Barcode",
                table: "Item",
                column: "Barcode");

            // Indexes the foreign key column, so the NoAction check on ItemGroup deletes and
            // lookups by group do not scan Item.
            migrationBuilder.CreateIndex(
                name: "IX_Item_Group",
                table: "Item",
                column: "Group");

            migrationBuilder.CreateIndex(
                name: "IX_Item_SearchName",
                table: "Item",
                column: "SearchName");

            migrationBuilder.CreateIndex(
                name: "IX_Item_VATRateId",
                table: "Item",
                column: "VATRateId");

            migrationBuilder.CreateIndex(
                name: "IX_ItemDiscount_Id",
                table: "ItemDiscount",
                column: "Id");

            migrationBuilder.CreateIndex(
                name: "IX_ItemGroup_Id",
                table: "ItemGroup",
                column: "Id");

            // Not unique, so a loyalty card number lookup can return more than one legal person.
            // Rows with a null number are included in the index.
            migrationBuilder.CreateIndex(
                name: "IX_LegalPerson_LoyalityCardNumber",
                table: "LegalPerson",
                column: "LoyalityCardNumber");

            migrationBuilder.CreateIndex(
                name: "IX_LegalPerson_TypeId",
                table: "LegalPerson",
                column: "TypeId");

            // Not unique, so several legal persons may share a VatNumber.
            migrationBuilder.CreateIndex(
                name: "IX_LegalPerson_VatNumber",
                table: "LegalPerson",
                column: "VatNumber");

            migrationBuilder.CreateIndex(
                name: "IX_PaymentCards_Id",
                table: "PaymentCards",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PaymentCards_Name",
                table: "PaymentCards",
                column: "Name");

            migrationBuilder.CreateIndex(
                name: "IX_PostalNumber_City",
                table: "PostalNumber",
                column: "City");

            // Unique over the pair, so code "1000" may exist once per CountryCode. A second "1000"
            // for the same country fails, while "1000" for another country is accepted.
            migrationBuilder.CreateIndex(
                name: "IX_PostalNumber_Code_CountryCode",
                table: "PostalNumber",
                columns: new[] { "Code", "CountryCode" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PresetView_Name",
                table: "PresetView",
                column: "Name");

            migrationBuilder.CreateIndex(
                name: "IX_PriceList_Id",
                table: "PriceList",
                column: "Id");

            // ItemCode is indexed without a foreign key, so lookups by item are fast but the
            // stored codes are never checked against Item.
            migrationBuilder.CreateIndex(
                name: "IX_PriceListItem_ItemCode",
                table: "PriceListItem",
                column: "ItemCode");

            // Backs the cascading foreign key, so deleting a PriceList can find its items through
            // this index.
            migrationBuilder.CreateIndex(
                name: "IX_PriceListItem_PriceListId",
                table: "PriceListItem",
                column: "PriceListId");

            // Not unique, so one legal person may have several price-list assignment rows.
            migrationBuilder.CreateIndex(
                name: "IX_PriceListLegalPerson_LegalPersonId",
                table: "PriceListLegalPerson",
                column: "LegalPersonId");

            migrationBuilder.CreateIndex(
                name: "IX_PriceSegment_Id",
                table: "PriceSegment",
                column: "Id");

            // StartDate holds DateTime values as TEXT, so this index orders rates by the text form
            // of the date. Finding the rate in effect relies on that text order matching time
            // order.
            migrationBuilder.CreateIndex(
                name: "IX_VatItemRate_StartDate",
                table: "VatItemRate",
                column: "StartDate");

            // Indexes the cascading foreign key, so deleting a VatItem or listing its rates uses
            // this index. It is the last statement; Up creates nothing after it.
            migrationBuilder.CreateIndex(
                name: "IX_VatItemRate_VatItemId",
                table: "VatItemRate",
                column: "VatItemId");
        }
    }
}
