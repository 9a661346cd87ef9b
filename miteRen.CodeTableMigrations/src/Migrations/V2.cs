/*
 * Adds the remaining code tables to the schema and removes them again on rollback. Up first
 * creates fifteen standalone tables, each keyed by a required text Id. It then creates Batch,
 * SerialNumber, Shop and PLUCode, whose foreign keys point at the LegalPerson and Item tables;
 * those two are not created here and must already exist when Up runs. Every index is created after
 * all the tables, since each CreateIndex needs its table in place. Down drops the nineteen tables
 * Up made and issues no DropIndex calls, because dropping a table also drops its indexes and
 * foreign keys. Column types are given only as TEXT or INTEGER, so bool, decimal and DateTime
 * values are stored in those two kinds of column.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace miteRen.CodeTableMigrations.Migrations
{
    /// <summary>
    /// Creates the code tables that the model maps and V1 does not create.
    /// </summary>
    [DbContext(typeof(CodeTableDbContext))]
    [Migration("20261213101600_V2")]
    public partial class V2 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id and Name are both non-nullable TEXT with no default and no value generation, so
            // every insert must supply the Id itself. The same Id/Name layout repeats in Analytic,
            // Clerk, CostUnit, LegalPersonDiscountGroup, LegalPersonType, RegisterExpenseType and
            // Warehouse.
            migrationBuilder.CreateTable(
                name: "AccountingBookGroup",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The primary key rejects a second row whose Id is already present; its name
                    // follows the PK_<table> pattern that every table in this migration uses.
                    table.PrimaryKey("PK_AccountingBookGroup", x => x.Id);
                });

            // Same Id/Name layout as AccountingBookGroup; only the primary key and IX_Analytic_Id
            // constrain it.
            migrationBuilder.CreateTable(
                name: "Analytic",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Analytic", x => x.Id);
                });

            // Clerk has the same two columns, so a clerk row has no column that links it to any
            // other table.
            migrationBuilder.CreateTable(
                name: "Clerk",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Clerk", x => x.Id);
                });

            // CostCenter2 and GeneralLedgerId are required text columns without a foreign key, so
            // the database checks only that they are not NULL, never that they match a row
            // elsewhere.
            migrationBuilder.CreateTable(
                name: "CostCenter",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    CostCenter2 = table.Column<string>(type: "TEXT", nullable: false),
                    GeneralLedgerId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CostCenter", x => x.Id);
                });

            // CostUnit keeps the plain Id/Name layout, with a unique Id index added below.
            migrationBuilder.CreateTable(
                name: "CostUnit",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_CostUnit", x => x.Id);
                });

            // All eight numbers are required INTEGER columns with no default, so a row must set
            // each one. Prefix is later made unique by IX_EANCodeConfig_Prefix, so two rows can
            // never share a Prefix value, while the index on Name allows repeats.
            migrationBuilder.CreateTable(
                name: "EANCodeConfig",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Prefix = table.Column<int>(type: "INTEGER", nullable: false),
                    ItemIdStartIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    ItemIdLength = table.Column<int>(type: "INTEGER", nullable: false),
                    QuantityStartIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    QuantityLength = table.Column<int>(type: "INTEGER", nullable: false),
                    ScaleDepartmentIdStartIndex = table.Column<int>(type: "INTEGER", nullable: false),
                    ScaleDepartmentIdLength = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_EANCodeConfig", x => x.Id);
                });

            // The Id index created for this table below has no unique: true, so uniqueness of Id
            // rests on the primary key alone.
            migrationBuilder.CreateTable(
                name: "LegalPersonDiscountGroup",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LegalPersonDiscountGroup", x => x.Id);
                });

            // Down drops this table last, after every other table Up created.
            migrationBuilder.CreateTable(
                name: "LegalPersonType",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_LegalPersonType", x => x.Id);
                });

            // The eight ...Id columns are all required text, and none of them has a foreign key,
            // so an order book can hold an Id that matches no row in any other table. Consignment
            // is a bool stored in an INTEGER column.
            migrationBuilder.CreateTable(
                name: "OrderBook",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    InvoiceBookId = table.Column<string>(type: "TEXT", nullable: false),
                    AccountingBookGroupId = table.Column<string>(type: "TEXT", nullable: false),
                    CostCenterId = table.Column<string>(type: "TEXT", nullable: false),
                    PriceSegmentId = table.Column<string>(type: "TEXT", nullable: false),
                    ActionPriceSegmentId = table.Column<string>(type: "TEXT", nullable: false),
                    BusinessPremiseId = table.Column<string>(type: "TEXT", nullable: false),
                    WarehouseId = table.Column<string>(type: "TEXT", nullable: false),
                    ConsigmentWarehouseId = table.Column<string>(type: "TEXT", nullable: false),
                    Consignment = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_OrderBook", x => x.Id);
                });

            // Type here is a TEXT column, unlike EANCodeConfig.Type, which is an INTEGER.
            migrationBuilder.CreateTable(
                name: "PaymentMethodType",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Type = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PaymentMethodType", x => x.Id);
                });

            // StartingBalance and the six StationNBalance values are nullable decimals stored as
            // TEXT, and StartingDate is a nullable DateTime, also stored as TEXT. The six
            // StationNCode columns are required, so a register always carries six codes even when
            // their balances are NULL. SplitByLegalPerson is a required bool kept in an INTEGER
            // column.
            migrationBuilder.CreateTable(
                name: "Register",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    StartingBalance = table.Column<decimal>(type: "TEXT", nullable: true),
                    SplitByLegalPerson = table.Column<bool>(type: "INTEGER", nullable: false),
                    StartingDate = table.Column<DateTime>(type: "TEXT", nullable: true),
                    Station1Code = table.Column<string>(type: "TEXT", nullable: false),
                    Station1Balance = table.Column<decimal>(type: "TEXT", nullable: true),
                    Station2Code = table.Column<string>(type: "TEXT", nullable: false),
                    Station2Balance = table.Column<decimal>(type: "TEXT", nullable: true),
                    Station3Code = table.Column<string>(type: "TEXT", nullable: false),
                    Station3Balance = table.Column<decimal>(type: "TEXT", nullable: true),
                    Station4Code = table.Column<string>(type: "TEXT", nullable: false),
                    Station4Balance = table.Column<decimal>(type: "TEXT", nullable: true),
                    Station5Code = table.Column<string>(type: "TEXT", nullable: false),
                    Station5Balance = table.Column<decimal>(type: "TEXT", nullable: true),
                    Station6Code = table.Column<string>(type: "TEXT", nullable: false),
                    Station6Balance = table.Column<decimal>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Register", x => x.Id);
                });

            // Plain Id/Name table; below it gets a unique Id index and a non-unique Name index.
            migrationBuilder.CreateTable(
                name: "RegisterExpenseType",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_RegisterExpenseType", x => x.Id);
                });

            // Text uses Title and Content in place of Name, and both are required.
            migrationBuilder.CreateTable(
                name: "Text",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: false),
                    Content = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Text", x => x.Id);
                });

            // Schema is required text and Active is a required bool in an INTEGER column; no index
            // other than the primary key is created for this table.
            migrationBuilder.CreateTable(
                name: "TileSchema",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Schema = table.Column<string>(type: "TEXT", nullable: false),
                    Active = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_TileSchema", x => x.Id);
                });

            // Warehouse is a plain Id/Name table. Batch, SerialNumber and OrderBook hold
            // WarehouseId values but have no foreign key to it.
            migrationBuilder.CreateTable(
                name: "Warehouse",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    Name = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Warehouse", x => x.Id);
                });

            // The dependent tables start here, and each one references LegalPerson or Item, which
            // this migration does not create. Batch keeps a required Amount decimal as TEXT and a
            // required Value string, while Date and LegalPersonId may be NULL.
            migrationBuilder.CreateTable(
                name: "Batch",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    ItemCode = table.Column<string>(type: "TEXT", nullable: false),
                    Amount = table.Column<decimal>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: true),
                    LegalPersonId = table.Column<string>(type: "TEXT", nullable: true),
                    WarehouseId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Batch", x => x.Id);
                    // Because LegalPersonId is nullable, a batch with no legal person passes this
                    // check, while a non-null value must match an existing LegalPerson.Id.
                    // onDelete is left at its NoAction default, so removing a referenced
                    // LegalPerson neither cascades to the batch nor clears the column.
                    table.ForeignKey(
                        name: "FK_Batch_LegalPerson_LegalPersonId",
                        column: x => x.LegalPersonId,
                        principalTable: "LegalPerson",
                        principalColumn: "Id");
                });

            // DocumentId and DocumentType are required, but neither is a foreign key, so the
            // document they name is not checked by the database. DocumentType is an int column.
            migrationBuilder.CreateTable(
                name: "SerialNumber",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    ItemCode = table.Column<string>(type: "TEXT", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false),
                    LegalPersonId = table.Column<string>(type: "TEXT", nullable: true),
                    Date = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DocumentId = table.Column<string>(type: "TEXT", nullable: false),
                    DocumentType = table.Column<int>(type: "INTEGER", nullable: false),
                    WarehouseId = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_SerialNumber", x => x.Id);
                    // The same rule as for Batch applies: a NULL LegalPersonId passes, any other
                    // value must exist in LegalPerson, and deletes do not cascade.
                    table.ForeignKey(
                        name: "FK_SerialNumber_LegalPerson_LegalPersonId",
                        column: x => x.LegalPersonId,
                        principalTable: "LegalPerson",
                        principalColumn: "Id");
                });

            // Shop has its own Id primary key, and ShopId is a separate required code. The pair
            // ShopId plus LegalPersonId is made unique further down.
            migrationBuilder.CreateTable(
                name: "Shop",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    ShopId = table.Column<string>(type: "TEXT", nullable: false),
                    LegalPersonId = table.Column<string>(type: "TEXT", nullable: true),
                    Name1 = table.Column<string>(type: "TEXT", nullable: false),
                    Name2 = table.Column<string>(type: "TEXT", nullable: false),
                    Address = table.Column<string>(type: "TEXT", nullable: false),
                    PostNumber = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Shop", x => x.Id);
                    // LegalPersonId is nullable here too, and when it is present its value must
                    // match LegalPerson.Id.
                    table.ForeignKey(
                        name: "FK_Shop_LegalPerson_LegalPersonId",
                        column: x => x.LegalPersonId,
                        principalTable: "LegalPerson",
                        principalColumn: "Id");
                });

            // PLUCode ties an EANCode string to an Item row. ItemId is required, so every row must
            // point at an existing item.
            migrationBuilder.CreateTable(
                name: "PLUCode",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    ItemId = table.Column<string>(type: "TEXT", nullable: false),
                    EANCode = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_PLUCode", x => x.Id);
                    // Unlike the LegalPerson keys, this column is NOT NULL, so every PLUCode row
                    // is checked against Item.Id, and deleting a referenced item does not cascade.
                    table.ForeignKey(
                        name: "FK_PLUCode_Item_ItemId",
                        column: x => x.ItemId,
                        principalTable: "Item",
                        principalColumn: "Id");
                });

            // Most tables also get a unique index on Id, the same column their primary key covers,
            // so a duplicate Id is rejected by both the key and the index.
            migrationBuilder.CreateIndex(
                name: "IX_AccountingBookGroup_Id",
                table: "AccountingBookGroup",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Analytic_Id",
                table: "Analytic",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Batch_Id",
                table: "Batch",
                column: "Id",
                unique: true);

            // Non-unique, so many batches may share one ItemCode; it supports finding batches by
            // item code.
            migrationBuilder.CreateIndex(
                name: "IX_Batch_ItemCode",
                table: "Batch",
                column: "ItemCode");

            // Index on the foreign-key column, used when rows are looked up or checked by
            // LegalPersonId.
            migrationBuilder.CreateIndex(
                name: "IX_Batch_LegalPersonId",
                table: "Batch",
                column: "LegalPersonId");

            migrationBuilder.CreateIndex(
                name: "IX_Clerk_Id",
                table: "Clerk",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_CostCenter_Id",
                table: "CostCenter",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_CostUnit_Id",
                table: "CostUnit",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_EANCodeConfig_Id",
                table: "EANCodeConfig",
                column: "Id",
                unique: true);

            // Name is indexed but not unique, so two configurations may carry the same name.
            migrationBuilder.CreateIndex(
                name: "IX_EANCodeConfig_Name",
                table: "EANCodeConfig",
                column: "Name");

            // Unique on Prefix, so inserting a second configuration with an existing Prefix fails.
            migrationBuilder.CreateIndex(
                name: "IX_EANCodeConfig_Prefix",
                table: "EANCodeConfig",
                column: "Prefix",
                unique: true);

            // Created without unique: true, unlike most Id indexes in this migration.
            migrationBuilder.CreateIndex(
                name: "IX_LegalPersonDiscountGroup_Id",
                table: "LegalPersonDiscountGroup",
                column: "Id");

            migrationBuilder.CreateIndex(
                name: "IX_LegalPersonType_Id",
                table: "LegalPersonType",
                column: "Id");

            // Non-unique, so two legal person types may have the same name.
            migrationBuilder.CreateIndex(
                name: "IX_LegalPersonType_Name",
                table: "LegalPersonType",
                column: "Name");

            migrationBuilder.CreateIndex(
                name: "IX_OrderBook_Id",
                table: "OrderBook",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PaymentMethodType_Id",
                table: "PaymentMethodType",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_PaymentMethodType_Name",
                table: "PaymentMethodType",
                column: "Name");

            // Non-unique, so the same EANCode may appear on several PLUCode rows.
            migrationBuilder.CreateIndex(
                name: "IX_PLUCode_EANCode",
                table: "PLUCode",
                column: "EANCode");

            // Index on the required ItemId foreign key; it supports finding all PLU codes of one
            // item.
            migrationBuilder.CreateIndex(
                name: "IX_PLUCode_ItemId",
                table: "PLUCode",
                column: "ItemId");

            migrationBuilder.CreateIndex(
                name: "IX_Register_Id",
                table: "Register",
                column: "Id",
                unique: true);

            // Non-unique Name index, so two registers may share a name.
            migrationBuilder.CreateIndex(
                name: "IX_Register_Name",
                table: "Register",
                column: "Name");

            migrationBuilder.CreateIndex(
                name: "IX_RegisterExpenseType_Id",
                table: "RegisterExpenseType",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_RegisterExpenseType_Name",
                table: "RegisterExpenseType",
                column: "Name");

            migrationBuilder.CreateIndex(
                name: "IX_SerialNumber_Id",
                table: "SerialNumber",
                column: "Id",
                unique: true);

            // Non-unique, so one ItemCode can have many serial numbers.
            migrationBuilder.CreateIndex(
                name: "IX_SerialNumber_ItemCode",
                table: "SerialNumber",
                column: "ItemCode");

            migrationBuilder.CreateIndex(
                name: "IX_SerialNumber_LegalPersonId",
                table: "SerialNumber",
                column: "LegalPersonId");

            // Index on the nullable foreign key; rows with a NULL LegalPersonId are indexed as
            // well.
            migrationBuilder.CreateIndex(
                name: "IX_Shop_LegalPersonId",
                table: "Shop",
                column: "LegalPersonId");

            // Composite unique index: ShopId S1 may exist once for legal person L1 and once for
            // L2, but a second S1 row for L1 is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_Shop_ShopId_LegalPersonId",
                table: "Shop",
                columns: new[] { "ShopId", "LegalPersonId" },
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Text_Id",
                table: "Text",
                column: "Id",
                unique: true);

            migrationBuilder.CreateIndex(
                name: "IX_Warehouse_Id",
                table: "Warehouse",
                column: "Id",
                unique: true);
        
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // None of the foreign keys Up added point at a table in this list, so these tables can
            // be dropped in any order. LegalPerson and Item are left in place, since Up did not
            // create them.
            migrationBuilder.DropTable(
                name: "AccountingBookGroup");

            migrationBuilder.DropTable(
                name: "Analytic");

            migrationBuilder.DropTable(
                name: "Batch");

            migrationBuilder.DropTable(
                name: "Clerk");

            migrationBuilder.DropTable(
                name: "CostCenter");

            migrationBuilder.DropTable(
                name: "CostUnit");

            migrationBuilder.DropTable(
                name: "EANCodeConfig");

            migrationBuilder.DropTable(
                name: "LegalPersonDiscountGroup");

            migrationBuilder.DropTable(
                name: "OrderBook");

            migrationBuilder.DropTable(
                name: "PaymentMethodType");

            migrationBuilder.DropTable(
                name: "PLUCode");

            migrationBuilder.DropTable(
                name: "Register");

            migrationBuilder.DropTable(
                name: "RegisterExpenseType");

            migrationBuilder.DropTable(
                name: "SerialNumber");

            migrationBuilder.DropTable(
                name: "Shop");

            migrationBuilder.DropTable(
                name: "Text");

            migrationBuilder.DropTable(
                name: "TileSchema");

            migrationBuilder.DropTable(
                name: "Warehouse");

            migrationBuilder.DropTable(
                name: "LegalPersonType");
        }
    }
}
