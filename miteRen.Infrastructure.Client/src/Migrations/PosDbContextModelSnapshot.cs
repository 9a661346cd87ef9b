/*
 * Holds the full Entity Framework Core model for PosDbContext as plain builder calls: every entity
 * with its columns, keys and indexes, then every relationship, then the collection navigations on
 * the principal types. EF Core tooling rebuilds this model and compares it with the model
 * PosDbContext produces now, and the differences become the operations of the next migration.
 * Every entity mapped to a "_CodeTable." table is marked ExcludeFromMigrations, so migrations
 * never create or alter those tables although queries still rely on the shape recorded here. The
 * delivery note, invoice, log, payment, hardware, POS parameter and register entry tables carry no
 * such mark and are created and changed by migrations. Entities are named by full type-name
 * strings, so the model does not depend on the current CLR classes.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    [DbContext(typeof(PosDbContext))]
    partial class PosDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// The tooling calls this when a migration is added or removed, and compares the model
        /// built here with the one PosDbContext builds now. Anything edited by hand in this method
        /// changes what the tooling believes the database already holds, so a wrong edit turns into
        /// spurious create, drop or alter operations in the next migration.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "10.0.15");

            // The first of many code-table entities with the same shape: a string Id as primary
            // key and a required Name. No value generation is recorded for Id, so every row must
            // have its key set before it is inserted. Because the table is excluded from
            // migrations, none of the columns or indexes here are ever created by a migration.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.AccountingBookGroup", b =>
                {
                    // A string property without IsRequired maps to a nullable column, but the
                    // HasKey call below makes Id the primary key, and EF Core never lets a key be
                    // null, so this column is NOT NULL after all.
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    // With #nullable disable in effect, IsRequired is the only thing that marks a
                    // string as NOT NULL. Saving a row whose Name is null therefore fails at
                    // SaveChanges rather than at compile time.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // This unique index is declared on the same single column as the primary key.
                    // The table is excluded from migrations, so the index only describes the model
                    // and is not created by any migration.
                    b.HasIndex("Id")
                        .IsUnique();

                    // The schema argument is null, so the dot belongs to the table name itself and
                    // does not separate a schema from a table. ExcludeFromMigrations means a table
                    // with exactly this name and these columns must already exist before
                    // PosDbContext queries it; a missing table or column makes the query fail at
                    // runtime.
                    b.ToTable("_CodeTable.AccountingBookGroup", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Has the same Id-and-Name shape as the entity above, with a required Name and a
            // unique index on Id, and is likewise kept out of migrations.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Analytic", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("_CodeTable.Analytic", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Rows are looked up by item code or legal person through the two secondary indexes
            // below. Only LegalPersonId is tied to another entity, in the relationship section
            // further down; ItemCode has no relationship, so EF Core never joins it to Item on its
            // own and nothing checks that the code exists.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Batch", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    // A non-nullable double maps to a NOT NULL REAL column, so a Batch created
                    // without an amount is saved as 0 rather than as null.
                    b.Property<double>("Amount")
                        .HasColumnType("REAL");

                    // DateTime values are kept in a TEXT column, and the nullable type lets a
                    // batch exist without a date.
                    b.Property<DateTime?>("Date")
                        .HasColumnType("TEXT");

                    b.Property<string>("ItemCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("LegalPersonId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Value")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("WarehouseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    // The index on ItemCode serves lookups of all batches for one item; without it
                    // such a filter has to scan the whole table.
                    b.HasIndex("ItemCode");

                    // Indexes the foreign key to LegalPerson, so both lookups by legal person and
                    // the relationship declared later can use it.
                    b.HasIndex("LegalPersonId");

                    b.ToTable("_CodeTable.Batch", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Only the primary key is indexed here, so any lookup by Name or by the Active flag
            // reads the whole table.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.ButtonSchema", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    // A bool maps to an INTEGER column holding 0 or 1, and it is NOT NULL, so a
                    // new row defaults to false.
                    b.Property<bool>("Active")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Schema")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("_CodeTable.ButtonSchema", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Cashiers can be found by Pin or by Rfid through the two unique indexes below;
            // VatNumber and Name are required, while Password, Pin and Rfid may be null.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Cashier", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<bool>("HasSIVatNumber")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Password")
                        .HasColumnType("TEXT");

                    b.Property<string>("Pin")
                        .HasColumnType("TEXT");

                    b.Property<string>("Rfid")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Supervisor")
                        .HasColumnType("INTEGER");

                    b.Property<string>("VatNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // The index is unique but the column is nullable. SQLite treats NULLs as
                    // distinct in a unique index, so any number of cashiers can have no Pin, while
                    // two cashiers both with Pin "1234" would break the index wherever it exists
                    // in the database.
                    b.HasIndex("Pin")
                        .IsUnique();

                    // Uniqueness works as for Pin: one non-null Rfid value can belong to at most
                    // one cashier, and rows without an Rfid do not conflict with each other.
                    b.HasIndex("Rfid")
                        .IsUnique();

                    b.ToTable("_CodeTable.Cashier", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // The same Id-and-Name code-table shape as the entities above, with a unique index on
            // Id.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Clerk", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("_CodeTable.Clerk", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Links a compound to one of its components by two required string ids with a double
            // Amount. No relationship is declared for either id, so loading the component or
            // compound records needs explicit queries on ComponentId or CompoundId; both columns
            // are indexed for that.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.ComponentItem", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<double>("Amount")
                        .HasColumnType("REAL");

                    b.Property<string>("ComponentId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CompoundId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ComponentId");

                    b.HasIndex("CompoundId");

                    b.ToTable("_CodeTable.ComponentItem", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Adds two further required strings, CostCenter2 and GeneralLedgerId, to the usual Id
            // and Name. Neither has an index or a relationship, so filtering on them reads every
            // row.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.CostCenter", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("CostCenter2")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("GeneralLedgerId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("_CodeTable.CostCenter", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // The same Id-and-Name code-table shape, with a unique index on Id.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.CostUnit", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("_CodeTable.CostUnit", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Besides the key, Name is indexed for lookups by name; Abbreviation is required but
            // not indexed, so a search by abbreviation reads the whole table.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Country", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Abbreviation")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("EU")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.HasIndex("Name");

                    b.ToTable("_CodeTable.Country", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // The delivery note header is migration-managed: its table, columns and indexes come
            // from migrations, unlike the code tables. Advances, items and print copies hang off
            // it through relationships declared later, each with cascade delete. Customer data is
            // stored as copied fields on the note, and no relationship ties CustomerId to
            // LegalPerson, so changing a legal person later does not change notes that were
            // already written.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNote", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("AccountingBookGroup")
                        .HasColumnType("TEXT");

                    // The snapshot records only the stored integer type, so an enum on the entity
                    // and a plain int look the same here. Renumbering the members of an enum
                    // behind any of these Source columns would change the meaning of stored rows
                    // without producing any migration.
                    b.Property<int>("AccountingBookGroupSource")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Analytic")
                        .HasColumnType("TEXT");

                    // Required, individually indexed, and the second column of the composite index
                    // at the end of this entity.
                    b.Property<string>("BusinessPremiseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("CalculateFromVAT")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CashierId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Clerk")
                        .HasColumnType("TEXT");

                    b.Property<int>("ClerkSource")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Consignation")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ConsignmentWarehouseId")
                        .HasColumnType("TEXT");

                    b.Property<int>("ConsignmentWarehouseSource")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CostCenter")
                        .HasColumnType("TEXT");

                    b.Property<int>("CostCenterSource")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CostUnit")
                        .HasColumnType("TEXT");

                    // Address, city, country, name, post, registration number, street number and
                    // VAT of the customer are NOT NULL here, while email, GSM, IBAN,
                    // identification number and phone are nullable. Code that fills these fields
                    // from a customer record has to supply a value for each required field, or
                    // SaveChanges fails.
                    b.Property<string>("CustomerAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerCity")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerCountry")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable REAL, so the column can hold null as well as zero; code that reads
                    // it has to handle both cases separately.
                    b.Property<double?>("CustomerDiscount")
                        .HasColumnType("REAL");

                    b.Property<string>("CustomerEMail")
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerGSM")
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerIBANNumber")
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerIdentificationNumber")
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerPhoneNumber")
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerPost")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerRegistrationNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerStreetNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // A non-nullable int with its own index, so a note saved without setting it
                    // gets 0, and queries for the notes of one temporary customer can seek on the
                    // index.
                    b.Property<int>("CustomerTempId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CustomerTypeId")
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerVAT")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("CustomerVATLiability")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DeliveryNoteBackendNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Non-nullable, unlike IssueDateTime, and indexed, so every note carries a
                    // date that range filters can use.
                    b.Property<DateTime>("DeliveryNoteDate")
                        .HasColumnType("TEXT");

                    // Nullable and indexed, so a note can be stored before it gets a number. Rows
                    // with a null number sit together in the index and are not matched by an
                    // equality filter on a number.
                    b.Property<int?>("DeliveryNoteNumber")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DeliveryNoteText")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("DiscountGroup")
                        .HasColumnType("TEXT");

                    b.Property<int>("DiscountGroupSource")
                        .HasColumnType("INTEGER");

                    // The three discount percentages are separate nullable REAL columns, so each
                    // one is stored and read on its own and can be null independently of the other
                    // two.
                    b.Property<double?>("DiscountPercent")
                        .HasColumnType("REAL");

                    b.Property<double?>("DiscountPercent2")
                        .HasColumnType("REAL");

                    b.Property<double?>("DiscountPercent3")
                        .HasColumnType("REAL");

                    b.Property<string>("Document")
                        .HasColumnType("TEXT");

                    // Nullable int with its own index and the leading column of the composite
                    // index at the end, so queries that filter on status first can use both
                    // indexes.
                    b.Property<int?>("DocumentStatus")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DraftName")
                        .HasColumnType("TEXT");

                    b.Property<string>("ElectronicDeviceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("InvoiceBookId")
                        .HasColumnType("TEXT");

                    b.Property<int>("InvoiceBookSource")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("IssueDateTime")
                        .HasColumnType("TEXT");

                    b.Property<string>("OrderBookId")
                        .HasColumnType("TEXT");

                    b.Property<int>("PaymentInDays")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PaymentMethodType")
                        .HasColumnType("TEXT");

                    b.Property<string>("PriceSegmentId")
                        .HasColumnType("TEXT");

                    b.Property<int>("PriceSegmentSource")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RecipientAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RecipientName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RecipientName2")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RecipientPost")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Non-nullable flag stored as INTEGER 0 or 1, defaulting to false for a new
                    // note.
                    b.Property<bool>("SaveToCodeTable")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ShopId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable, so a note can have no synchronization status at all; a filter on
                    // one particular status does not match rows where the column is null.
                    b.Property<int?>("SynchronizationStatus")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TransactionType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("WarehouseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("WorkOrder")
                        .HasColumnType("TEXT");

                    // Non-nullable here, while the Year on Invoice is nullable, so code that moves
                    // a year between the two has to handle null when reading from an invoice.
                    b.Property<int>("Year")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Each single-column index below serves a filter on that one column; the
                    // composite index at the end serves filters that combine several columns.
                    b.HasIndex("BusinessPremiseId");

                    b.HasIndex("CustomerTempId");

                    b.HasIndex("DeliveryNoteDate");

                    b.HasIndex("DeliveryNoteNumber");

                    b.HasIndex("DocumentStatus");

                    b.HasIndex("ElectronicDeviceId");

                    b.HasIndex("Year");

                    // SQLite uses a composite index from its leftmost column. A query on
                    // DocumentStatus alone, or on DocumentStatus with BusinessPremiseId, can use
                    // it, but a query on ElectronicDeviceId alone cannot and falls back to the
                    // single-column index.
                    b.HasIndex("DocumentStatus", "BusinessPremiseId", "ElectronicDeviceId");

                    // No ExcludeFromMigrations, so migrations own this table; renaming the table
                    // here without a matching migration would leave queries aimed at a table that
                    // does not exist.
                    b.ToTable("DeliveryNotes");
                });

            // DeliveryNoteId is nullable, so an advance can exist without a note. The relationship
            // declared later still cascades, so deleting a note deletes the advances attached to
            // it.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNoteAdvance", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    // Required and indexed, together with the separate index on AdvanceYear, so an
                    // advance can be found by number, by year, or by both through two index seeks.
                    b.Property<string>("AdvanceNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("AdvanceYear")
                        .HasColumnType("INTEGER");

                    b.Property<double>("Amount")
                        .HasColumnType("REAL");

                    b.Property<int>("ChangeStatus")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DeliveryNoteId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("AdvanceNumber");

                    b.HasIndex("AdvanceYear");

                    b.HasIndex("DeliveryNoteId");

                    b.ToTable("DeliveryNoteAdvances");
                });

            // A line of a delivery note, which can also point at another line of the same table
            // through CompoundId. Deleting a note cascades to its lines, and deleting a compound
            // line cascades to its component lines, so the same line can be removed along either
            // path.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNoteItem", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("AccountingBookGroup")
                        .HasColumnType("TEXT");

                    b.Property<string>("AdvanceId")
                        .HasColumnType("TEXT");

                    b.Property<string>("AdvanceNumber")
                        .HasColumnType("TEXT");

                    b.Property<int?>("AdvanceYear")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Analytic")
                        .HasColumnType("TEXT");

                    b.Property<double?>("BasePrice")
                        .HasColumnType("REAL");

                    b.Property<double?>("BasePriceWithoutVAT")
                        .HasColumnType("REAL");

                    b.Property<double?>("BaseValue")
                        .HasColumnType("REAL");

                    b.Property<double?>("BaseValueWithoutVAT")
                        .HasColumnType("REAL");

                    // BatchNumber and SerialNumber are nullable strings here, each paired with a
                    // non-nullable int Mode column that defaults to 0.
                    b.Property<string>("BatchNumber")
                        .HasColumnType("TEXT");

                    b.Property<int>("BatchNumberMode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Clerk")
                        .HasColumnType("TEXT");

                    // Holds the Id of the parent compound line in this same table, or null for a
                    // top-level line; it is the foreign key of the self-referencing relationship
                    // declared later.
                    b.Property<string>("CompoundId")
                        .HasColumnType("TEXT");

                    // Non-nullable and indexed, so every line has a number, 0 by default, and
                    // ordering or seeking by it can use the index.
                    b.Property<int>("ConsecutiveNr")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CostCenter")
                        .HasColumnType("TEXT");

                    b.Property<string>("CostUnit")
                        .HasColumnType("TEXT");

                    b.Property<string>("DeliveryNoteId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Description")
                        .HasColumnType("TEXT");

                    // Each of the three discount levels has both an amount and a percent column,
                    // six nullable REAL columns in all, read and written independently of each
                    // other.
                    b.Property<double?>("DiscountInAmount")
                        .HasColumnType("REAL");

                    b.Property<double?>("DiscountInAmount2")
                        .HasColumnType("REAL");

                    b.Property<double?>("DiscountInAmount3")
                        .HasColumnType("REAL");

                    b.Property<double?>("DiscountPercent")
                        .HasColumnType("REAL");

                    b.Property<double?>("DiscountPercent2")
                        .HasColumnType("REAL");

                    b.Property<double?>("DiscountPercent3")
                        .HasColumnType("REAL");

                    b.Property<string>("ForcedPriceList")
                        .HasColumnType("TEXT");

                    b.Property<string>("ItemCode")
                        .HasColumnType("TEXT");

                    b.Property<string>("ItemDiscountCalculationDescription")
                        .HasColumnType("TEXT");

                    b.Property<int>("ItemDiscountSource")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("ItemPrice")
                        .HasColumnType("REAL");

                    b.Property<string>("ItemPriceCalculationDescription")
                        .HasColumnType("TEXT");

                    b.Property<int>("ItemPriceSource")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("ItemPriceWithoutVAT")
                        .HasColumnType("REAL");

                    // MeasurementUnit and Name are the only required strings on this line type;
                    // ItemCode, Description, Name2, Type and VATRateId are nullable here, although
                    // the invoice line requires them. Copying a delivery note line into an invoice
                    // line therefore has to replace nulls in those fields before saving.
                    b.Property<string>("MeasurementUnit")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name2")
                        .HasColumnType("TEXT");

                    // The Original VAT amount, rate and rate id are separate nullable columns next
                    // to the current VATAmount, VATRate and VATRateId, so a line keeps both sets
                    // of values side by side.
                    b.Property<double?>("OriginalVATAmount")
                        .HasColumnType("REAL");

                    b.Property<double?>("OriginalVATRate")
                        .HasColumnType("REAL");

                    b.Property<string>("OriginalVATRateId")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Price")
                        .HasColumnType("REAL");

                    b.Property<double?>("PriceWithoutVAT")
                        .HasColumnType("REAL");

                    b.Property<double?>("PricelistItemDiscount")
                        .HasColumnType("REAL");

                    b.Property<double?>("PricelistItemPrice")
                        .HasColumnType("REAL");

                    b.Property<double?>("Quantity")
                        .HasColumnType("REAL");

                    b.Property<double?>("ReturnFee")
                        .HasColumnType("REAL");

                    b.Property<string>("SerialNumber")
                        .HasColumnType("TEXT");

                    b.Property<int>("SerialNumberMode")
                        .HasColumnType("INTEGER");

                    b.Property<int>("TransactionType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Type")
                        .HasColumnType("TEXT");

                    b.Property<double?>("VATAmount")
                        .HasColumnType("REAL");

                    b.Property<double?>("VATBase")
                        .HasColumnType("REAL");

                    b.Property<double?>("VATRate")
                        .HasColumnType("REAL");

                    b.Property<string>("VATRateId")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Value")
                        .HasColumnType("REAL");

                    b.Property<double?>("ValueWithoutVAT")
                        .HasColumnType("REAL");

                    b.Property<int>("VoucherType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("WarehouseId")
                        .HasColumnType("TEXT");

                    b.Property<string>("WorkOrder")
                        .HasColumnType("TEXT");

                    // Indexes cover the foreign keys CompoundId and DeliveryNoteId and the common
                    // filters ConsecutiveNr, ItemCode and WarehouseId.
                    b.HasKey("Id");

                    b.HasIndex("CompoundId");

                    b.HasIndex("ConsecutiveNr");

                    b.HasIndex("DeliveryNoteId");

                    b.HasIndex("ItemCode");

                    b.HasIndex("WarehouseId");

                    b.ToTable("DeliveryNoteItems");
                });

            // The foreign key to the note is NOT NULL both here and on the relationship, so a
            // print copy cannot be saved without a note, and deleting the note deletes its copies.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNotePrintCopy", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    // CopyNumber and CreatedDate are nullable, so a copy row can be saved before
                    // either is known.
                    b.Property<int?>("CopyNumber")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("CreatedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("DeliveryNoteId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("DeliveryNoteId");

                    b.ToTable("DeliveryNotePrintCopies");
                });

            // Every From and To bound is a NOT NULL string, so a range must always be stored with
            // both bounds. DiscountPercent and ThresholdQuantity are non-nullable doubles that
            // default to 0.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Discount", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("BrandGroupFrom")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("BrandGroupTo")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double>("DiscountPercent")
                        .HasColumnType("REAL");

                    b.Property<string>("GroupFrom")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("GroupId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("GroupTo")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ItemFrom")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ItemTo")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("LegalPersonFrom")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("LegalPersonTo")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("SuperGroupFrom")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("SuperGroupTo")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double>("ThresholdQuantity")
                        .HasColumnType("REAL");

                    b.HasKey("Id");

                    // A non-unique index on the key column alone; the primary key already enforces
                    // uniqueness, and the table is excluded from migrations, so this index only
                    // describes the model.
                    b.HasIndex("Id");

                    b.ToTable("_CodeTable.Discount", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Unlike Discount, DiscountPercent here is nullable, so code reading it has to handle
            // null, while ThresholdQuantity is still a non-nullable double that defaults to 0.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Discount2", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("DateFrom")
                        .HasColumnType("TEXT");

                    b.Property<string>("DiscountItem")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("DiscountLegalPerson")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("DiscountPercent")
                        .HasColumnType("REAL");

                    b.Property<double>("ThresholdQuantity")
                        .HasColumnType("REAL");

                    b.HasKey("Id");

                    b.HasIndex("Id");

                    b.ToTable("_CodeTable.Discount2", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // DateFrom and DateTo are both nullable, so a group can be stored with an open start,
            // an open end, or neither. PriceSegmentId is required, but no relationship links it to
            // PriceSegment, so nothing in the model checks that the segment exists.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.DiscountGroup", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("DateFrom")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("DateTo")
                        .HasColumnType("TEXT");

                    // The flag names must match the entity's property names exactly, spelling
                    // included, or the comparison with the current model reports them as dropped
                    // and added columns.
                    b.Property<bool>("DiableManualItemDiscount")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("DiscountFromLegalPersonPricelistIsValid")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IgrnoreIfNormalPriceIsBetter")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("PriceFromLegalPersonPricelistIsValid")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PriceSegmentId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("SpecialOffer")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Id");

                    b.ToTable("_CodeTable.DiscountGroup", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Code is indexed but CodeEAN is not, so looking up a row by CodeEAN reads every row.
            // Quantity is a non-nullable double that defaults to 0.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.EANCode", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Code")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CodeEAN")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double>("Quantity")
                        .HasColumnType("REAL");

                    b.HasKey("Id");

                    b.HasIndex("Code");

                    b.HasIndex("Id");

                    b.ToTable("_CodeTable.EANCode", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Prefix is an int with a unique index, so at most one configuration can use a given
            // prefix. The start-index and length columns are non-nullable ints that default to 0.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.EANCodeConfig", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int>("ItemIdLength")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ItemIdStartIndex")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Prefix")
                        .HasColumnType("INTEGER");

                    b.Property<int>("QuantityLength")
                        .HasColumnType("INTEGER");

                    b.Property<int>("QuantityStartIndex")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ScaleDepartmentIdLength")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ScaleDepartmentIdStartIndex")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.HasIndex("Name");

                    // The unique index on Prefix makes a second configuration with the same prefix
                    // fail on insert wherever the index exists in the database.
                    b.HasIndex("Prefix")
                        .IsUnique();

                    b.ToTable("_CodeTable.EANCodeConfig", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Stock figures per item and warehouse, each quantity a nullable REAL. ItemCode is the
            // foreign key to Item's Id in the relationship declared later: an Inventory row with
            // ItemCode "A1" joins the Item whose Id is "A1", and a null ItemCode joins no item.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Inventory", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<double?>("CustomerOrderQuantity")
                        .HasColumnType("REAL");

                    b.Property<DateTime?>("DateChanged")
                        .HasColumnType("TEXT");

                    b.Property<double?>("InactiveQuantity")
                        .HasColumnType("REAL");

                    b.Property<double?>("InventoryQuantity")
                        .HasColumnType("REAL");

                    b.Property<string>("ItemCode")
                        .HasColumnType("TEXT");

                    b.Property<double?>("ReservedQuantity")
                        .HasColumnType("REAL");

                    b.Property<double?>("SupplierOrderQuantity")
                        .HasColumnType("REAL");

                    // WarehouseCode is required but not indexed and not tied to Warehouse, so
                    // filtering by warehouse reads every row.
                    b.Property<string>("WarehouseCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id");

                    b.HasIndex("ItemCode");

                    b.ToTable("_CodeTable.Inventory", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // A migration-managed log table that keeps request and response details alongside an
            // optional InvoiceId. Most of its strings are required, so code that writes a row has
            // to fill each of them even when a call failed.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.FURSLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("BuisnessPremiseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CompanyId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable REAL, so a log row can be saved without a duration.
                    b.Property<double?>("DurationMsec")
                        .HasColumnType("REAL");

                    b.Property<string>("ElectronicDeviceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ErrorCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ErrorMessage")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("InternalInvoiceNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("InvoiceAmount")
                        .HasColumnType("REAL");

                    b.Property<DateTime?>("InvoiceDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("InvoiceEOR")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable and indexed; the relationship declared later gives no delete
                    // behavior, so EF Core's default for an optional relationship applies.
                    b.Property<string>("InvoiceId")
                        .HasColumnType("TEXT");

                    b.Property<int?>("InvoiceNumber")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("InvoiceYear")
                        .HasColumnType("INTEGER");

                    b.Property<string>("InvoiceZOI")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("MessageId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("OperatorVATNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RequestJson")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Non-nullable flag stored as 0 or 1, so every row is marked one way or the
                    // other and defaults to false.
                    b.Property<bool>("Test")
                        .HasColumnType("INTEGER");

                    b.Property<string>("VATNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("When")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("InvoiceId");

                    b.ToTable("FURSLog");
                });

            // The invoice header table is migration-managed. Nearly every string here is NOT NULL,
            // including the customer contact fields that are nullable on DeliveryNote, so code
            // that builds an invoice has to fill each of them before SaveChanges. Items, payments,
            // payment changes, print copies and several log types are attached through
            // relationships declared later.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.Invoice", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("BusinessPremiseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CashierId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable int, so code reading it has to tell null apart from 0.
                    b.Property<int?>("CloseCustomerOrder")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CustomerAddress")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerCity")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerCountry")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("CustomerDiscount")
                        .HasColumnType("REAL");

                    // Email, GSM and IBAN are required here but optional on DeliveryNote; carrying
                    // a null value over from a delivery note makes the insert fail.
                    b.Property<string>("CustomerEMail")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerGSM")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerIBANNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerIdentificationNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerPhoneNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerPost")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerRegistrationNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerStreetNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("CustomerTempId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CustomerTypeId")
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerVAT")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("CustomerVATLiability")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("DiscountInAmount")
                        .HasColumnType("REAL");

                    b.Property<double?>("DiscountPercent")
                        .HasColumnType("REAL");

                    b.Property<string>("Document")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("DocumentStatus")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DraftName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("EOR")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ElectronicDeviceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Non-nullable int that defaults to 0 when not set.
                    b.Property<int>("FiscalizationSequence")
                        .HasColumnType("INTEGER");

                    b.Property<string>("FooterDescription")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // The loyalty flag and both balances are non-nullable, so an invoice without a
                    // card still stores false and zero balances rather than nulls.
                    b.Property<bool>("HasLoyalityCard")
                        .HasColumnType("INTEGER");

                    b.Property<string>("HeaderDescription")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("InternalInvoiceNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("InvoiceNumber")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsFiscalInvoice")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("IssueDateTime")
                        .HasColumnType("TEXT");

                    b.Property<double>("LoyalityNewBalance")
                        .HasColumnType("REAL");

                    b.Property<bool>("LoyalityPointsUnsynchronized")
                        .HasColumnType("INTEGER");

                    b.Property<double>("LoyalityStartingBalance")
                        .HasColumnType("REAL");

                    b.Property<string>("PosTerminalSlip")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PriceSegmentId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // The Ref fields form a reference to another invoice. The strings are
                    // required, while the issue time, storage, year and sales book date are
                    // nullable, so a missing reference still needs values in every required string
                    // column.
                    b.Property<string>("RefInvoiceBookNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RefInvoiceBusinessPremiseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RefInvoiceElectroniceDeviceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RefInvoiceInternalNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("RefInvoiceIssueDateTime")
                        .HasColumnType("TEXT");

                    b.Property<string>("RefInvoiceNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable int with its own index, so queries that filter on it can seek on
                    // the index.
                    b.Property<int?>("RefInvoiceStorage")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("RefInvoiceYear")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("RefSalesBookInvoiceDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("RefSalesBookInvoiceNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RefSalesBookSerialNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RefSalesBookSetNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // RegisterCode, RegisterId, RegisterNumber and RegisterTempNumber are
                    // required, while the sync time, value and year are nullable;
                    // RegisterSyncRequired is a separate non-nullable flag.
                    b.Property<string>("RegisterCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RegisterId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RegisterNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("RegisterSyncRequired")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("RegisterSynced")
                        .HasColumnType("TEXT");

                    b.Property<string>("RegisterTempNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("RegisterValue")
                        .HasColumnType("REAL");

                    b.Property<int?>("RegisterYear")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("SalesBookInvoiceDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("SalesBookInvoiceNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("SalesBookSerialNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("SalesBookSetNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("SaveToCodeTable")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("SynchronizationStatus")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("TotalAmount")
                        .HasColumnType("REAL");

                    b.Property<double?>("TotalDiscount")
                        .HasColumnType("REAL");

                    b.Property<double?>("TotalPayment")
                        .HasColumnType("REAL");

                    b.Property<double?>("TotalPaymentWithoutVAT")
                        .HasColumnType("REAL");

                    // Non-nullable double, unlike the nullable total columns around it, so it
                    // defaults to 0.
                    b.Property<double>("UsedCredit")
                        .HasColumnType("REAL");

                    b.Property<int>("VATConfirmationStatus")
                        .HasColumnType("INTEGER");

                    // Non-nullable int with its own index, so filtering invoices by this status
                    // can seek on the index.
                    b.Property<int>("VoidStatus")
                        .HasColumnType("INTEGER");

                    b.Property<string>("WarehouseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable here, while DeliveryNote.Year is not; the composite indexes that
                    // end with Year still index rows whose Year is null.
                    b.Property<int?>("Year")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ZOI")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // Single-column indexes cover the fields filtered on their own; the four
                    // composite indexes below cover combined filters and are read from their
                    // leftmost column.
                    b.HasIndex("BusinessPremiseId");

                    b.HasIndex("CustomerTempId");

                    b.HasIndex("DocumentStatus");

                    b.HasIndex("EOR");

                    b.HasIndex("ElectronicDeviceId");

                    b.HasIndex("InvoiceNumber");

                    b.HasIndex("IssueDateTime");

                    b.HasIndex("RefInvoiceStorage");

                    b.HasIndex("VoidStatus");

                    b.HasIndex("Year");

                    // A query on DocumentStatus and SynchronizationStatus together can seek on
                    // this index; a query on SynchronizationStatus alone cannot.
                    b.HasIndex("DocumentStatus", "SynchronizationStatus");

                    b.HasIndex("DocumentStatus", "BusinessPremiseId", "ElectronicDeviceId");

                    // Serves filters on premise, device and status, optionally narrowed by
                    // CustomerId. Leaving out BusinessPremiseId stops the index from being used,
                    // because it is the leftmost column.
                    b.HasIndex("BusinessPremiseId", "ElectronicDeviceId", "DocumentStatus", "CustomerId");

                    // Same leading three columns as the index above but ending in Year, so a
                    // lookup by premise, device, status and year seeks on all four columns.
                    b.HasIndex("BusinessPremiseId", "ElectronicDeviceId", "DocumentStatus", "Year");

                    // Migration-managed; renaming this table or any column requires a migration,
                    // or queries will address columns that are not there.
                    b.ToTable("Invoices");
                });

            // Rows belong to one invoice through a required, cascading foreign key; on the Invoice
            // side the collection is named InvoicePaymentChanges, not after this entity.
            // InvoiceId, PaymentMethod and Tag are indexed for lookups.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceChanges", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Amount")
                        .HasColumnType("REAL");

                    b.Property<string>("CardNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime>("ChangeTime")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Confirmed")
                        .HasColumnType("INTEGER");

                    b.Property<string>("InvoiceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PaymentId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PaymentMethod")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Reason")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Non-nullable int, so every change carries a number, 0 if none is set.
                    b.Property<int>("Sequence")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Tag")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("InvoiceId");

                    b.HasIndex("PaymentMethod");

                    b.HasIndex("Tag");

                    b.ToTable("InvoiceChanges");
                });

            // An invoice line, which can point at a compound line of the same table through
            // CompoundId. Deleting the invoice cascades to its lines, and deleting a compound line
            // cascades to its components. Most strings are required here, including ItemCode,
            // BatchNumber, SerialNumber and VATRateId.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceItem", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("AdvanceId")
                        .HasColumnType("TEXT");

                    // Required, although AdvanceYear and AdvanceId are nullable, so a line that is
                    // not an advance still stores a value here.
                    b.Property<string>("AdvanceNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("AdvanceYear")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("BasePrice")
                        .HasColumnType("REAL");

                    b.Property<double?>("BasePriceWithoutVAT")
                        .HasColumnType("REAL");

                    b.Property<double?>("BaseValue")
                        .HasColumnType("REAL");

                    b.Property<double?>("BaseValueWithoutVAT")
                        .HasColumnType("REAL");

                    b.Property<string>("BatchNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("BatchNumberMode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CompoundId")
                        .HasColumnType("TEXT");

                    // The ConnectedDocument fields are one required number and three nullable
                    // ints.
                    b.Property<int?>("ConnectedDocumentConsecutiveNr")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ConnectedDocumentNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("ConnectedDocumentType")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("ConnectedDocumentYear")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ConsecutiveNr")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("DefaultPrice")
                        .HasColumnType("REAL");

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("DiscountInAmount")
                        .HasColumnType("REAL");

                    b.Property<double?>("DiscountPercent")
                        .HasColumnType("REAL");

                    b.Property<double?>("DiscountPercent2")
                        .HasColumnType("REAL");

                    b.Property<double?>("DiscountPercentHead")
                        .HasColumnType("REAL");

                    b.Property<string>("EAN")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ForcedPriceList")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable, unlike on the payment and log entities, so a line can exist
                    // without an invoice; the relationship declared later still cascades deletes
                    // from the invoice.
                    b.Property<string>("InvoiceId")
                        .HasColumnType("TEXT");

                    // A nullable bool stored as INTEGER, so the column holds 0, 1 or null, and
                    // readers have to handle all three.
                    b.Property<bool?>("IsAdvanceWholesale")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsCommissionItem")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsLoyalityBenefit")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ItemCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ItemDiscountCalculationDescription")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("ItemDiscountSource")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("ItemPrice")
                        .HasColumnType("REAL");

                    b.Property<string>("ItemPriceCalculationDescription")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("ItemPriceSource")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MeasurementUnit")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name2")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("Price")
                        .HasColumnType("REAL");

                    b.Property<double?>("PriceWithoutVAT")
                        .HasColumnType("REAL");

                    b.Property<double?>("PricelistItemDiscount")
                        .HasColumnType("REAL");

                    b.Property<double?>("PricelistItemPrice")
                        .HasColumnType("REAL");

                    b.Property<bool>("PrintOnIssueNote")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("PurchasePrice")
                        .HasColumnType("REAL");

                    b.Property<double?>("Quantity")
                        .HasColumnType("REAL");

                    b.Property<double?>("ReturnFee")
                        .HasColumnType("REAL");

                    // Nine separate nullable price columns, SalePrice1 to SalePrice9, each read
                    // and written on its own.
                    b.Property<double?>("SalePrice1")
                        .HasColumnType("REAL");

                    b.Property<double?>("SalePrice2")
                        .HasColumnType("REAL");

                    b.Property<double?>("SalePrice3")
                        .HasColumnType("REAL");

                    b.Property<double?>("SalePrice4")
                        .HasColumnType("REAL");

                    b.Property<double?>("SalePrice5")
                        .HasColumnType("REAL");

                    b.Property<double?>("SalePrice6")
                        .HasColumnType("REAL");

                    b.Property<double?>("SalePrice7")
                        .HasColumnType("REAL");

                    b.Property<double?>("SalePrice8")
                        .HasColumnType("REAL");

                    b.Property<double?>("SalePrice9")
                        .HasColumnType("REAL");

                    b.Property<string>("SerialNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("SerialNumberMode")
                        .HasColumnType("INTEGER");

                    // The SmallAdjustment price is nullable, while its Source is a non-nullable
                    // int and its VAT rate id a required string.
                    b.Property<double?>("SmallAdjustmentItemPrice")
                        .HasColumnType("REAL");

                    b.Property<int>("SmallAdjustmentItemPriceSource")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SmallAdjustmentVATRateId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Type")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("VATAmount")
                        .HasColumnType("REAL");

                    b.Property<double?>("VATBase")
                        .HasColumnType("REAL");

                    b.Property<double?>("VATRate")
                        .HasColumnType("REAL");

                    b.Property<string>("VATRateId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("Value")
                        .HasColumnType("REAL");

                    b.Property<double?>("ValueWithoutVAT")
                        .HasColumnType("REAL");

                    b.Property<int>("VoucherType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("WarehouseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Indexes match the delivery note line: the two foreign keys plus
                    // ConsecutiveNr, ItemCode and WarehouseId.
                    b.HasKey("Id");

                    b.HasIndex("CompoundId");

                    b.HasIndex("ConsecutiveNr");

                    b.HasIndex("InvoiceId");

                    b.HasIndex("ItemCode");

                    b.HasIndex("WarehouseId");

                    b.ToTable("InvoiceItems");
                });

            // A migration-managed terminal log that belongs to one invoice through a required,
            // cascading foreign key. All strings are required, so a row written after a failed
            // call still needs a value for each, while Amount, DateTime, InternalYear and When may
            // be null.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceLannezoPosTerminalLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Amount")
                        .HasColumnType("REAL");

                    b.Property<string>("CardName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Cashier")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("DateTime")
                        .HasColumnType("TEXT");

                    b.Property<string>("Error")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ErrorId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("InternalNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("InternalYear")
                        .HasColumnType("INTEGER");

                    b.Property<string>("InvoiceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("MerchantSlip")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PaymentVoid")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PosRequest")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PosResponse")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ReferenceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Slip")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TerminalId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TransactionId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("When")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("InvoiceId");

                    b.ToTable("InvoiceLannezoPosTerminalLogs");
                });

            // Another terminal log tied to one invoice by a required, cascading foreign key.
            // Unlike the other logs, most strings here are optional, and amounts are stored as
            // INTEGER columns.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceMonriPosTerminalLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int?>("AccountBalance")
                        .HasColumnType("INTEGER");

                    b.Property<string>("AcquirerDisplayName")
                        .HasColumnType("TEXT");

                    b.Property<string>("AcquirerName")
                        .HasColumnType("TEXT");

                    b.Property<string>("AcquirerResponseCode")
                        .HasColumnType("TEXT");

                    b.Property<string>("AcquirerTicketText")
                        .HasColumnType("TEXT");

                    b.Property<string>("AdditionalCardInfo")
                        .HasColumnType("TEXT");

                    b.Property<string>("ApprovalCode")
                        .HasColumnType("TEXT");

                    b.Property<string>("AuthorizationMessage")
                        .HasColumnType("TEXT");

                    b.Property<string>("AuthorizationResultCode")
                        .HasColumnType("TEXT");

                    b.Property<string>("AuthorizationResultCodeString")
                        .HasColumnType("TEXT");

                    b.Property<string>("AuthorizationSequence")
                        .HasColumnType("TEXT");

                    // AuthorizedAmount and RequestedAmount are non-nullable ints, so they hold
                    // whole numbers only: a value such as 12.5 cannot be stored here as it can in
                    // the REAL Amount columns of the other logs.
                    b.Property<int>("AuthorizedAmount")
                        .HasColumnType("INTEGER");

                    // Here BatchNumber is a non-nullable int, while the lines use a string column
                    // of the same name, so the two are not interchangeable.
                    b.Property<int>("BatchNumber")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CardExpirationDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("CardIssuerMerchantId")
                        .HasColumnType("TEXT");

                    b.Property<string>("CardName")
                        .HasColumnType("TEXT");

                    b.Property<int?>("CashbackAmount")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("ContactlessDevice")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CurrencyLabel")
                        .HasColumnType("TEXT");

                    b.Property<int?>("DiscountAmount")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("GracePeriod")
                        .HasColumnType("INTEGER");

                    b.Property<string>("HostLogicalId")
                        .HasColumnType("TEXT");

                    b.Property<int>("InstalmentCount")
                        .HasColumnType("INTEGER");

                    b.Property<string>("InvoiceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("InvoiceNumber")
                        .HasColumnType("INTEGER");

                    b.Property<string>("MID")
                        .HasColumnType("TEXT");

                    b.Property<int?>("NfcAvailableOfflineSpendingAmount")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PAN")
                        .HasColumnType("TEXT");

                    b.Property<string>("PinBlock")
                        .HasColumnType("TEXT");

                    b.Property<bool>("PrintAuthorizationResultCode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ReferenceNumber")
                        .HasColumnType("TEXT");

                    b.Property<int>("RequestedAmount")
                        .HasColumnType("INTEGER");

                    b.Property<string>("SelectedLanguage")
                        .HasColumnType("TEXT");

                    b.Property<string>("Status")
                        .HasColumnType("TEXT");

                    b.Property<string>("TerminalId")
                        .HasColumnType("TEXT");

                    b.Property<int?>("TipAmount")
                        .HasColumnType("INTEGER");

                    // Non-nullable, unlike the nullable times on the other logs, so a row always
                    // has a transaction date.
                    b.Property<DateTime>("TransactionDate")
                        .HasColumnType("TEXT");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("InvoiceId");

                    b.ToTable("InvoiceMonriPosTerminalLogs");
                });

            // One payment of an invoice, with a required, cascading foreign key. Amount is
            // nullable, AutoPayments is a nullable int, and every string, including card, terminal
            // and transaction ids, is required.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoicePayment", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Amount")
                        .HasColumnType("REAL");

                    b.Property<int?>("AutoPayments")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CardNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("EcrId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("InvoiceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PaymentMethod")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RefferenceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TerminalId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TransactionId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("InvoiceId");

                    // Indexed so that payments can be grouped or filtered by method without a full
                    // scan.
                    b.HasIndex("PaymentMethod");

                    b.ToTable("InvoicePayments");
                });

            // On the Invoice side this log's collection is named InvoiceBankartPosTerminalLogs,
            // not after the entity type, and the relationship declared later uses that name. The
            // required strings work as in the other terminal logs.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoicePosTerminalLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Amount")
                        .HasColumnType("REAL");

                    b.Property<string>("CardName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Cashier")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("DateTime")
                        .HasColumnType("TEXT");

                    b.Property<string>("DeviceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("EcrId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Error")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ErrorId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("InternalNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("InternalYear")
                        .HasColumnType("INTEGER");

                    b.Property<string>("InvoiceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PaymentVoid")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PosRequest")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PosResponse")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RefferenceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Slip")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TerminalId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TransactionId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("When")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("InvoiceId");

                    b.ToTable("InvoicePosTerminalLogs");
                });

            // Same shape and rules as the delivery note print copy: a required, cascading foreign
            // key to the invoice, with a nullable copy number and creation date.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoicePrintCopy", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int?>("CopyNumber")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("CreatedDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("Description")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("InvoiceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("InvoiceId");

                    b.ToTable("InvoicePrintCopies");
                });

            // Has the same required-string layout as the other terminal logs, plus a required
            // AutorizationCode, with the name kept exactly as the entity spells it.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceSIXPaymentsPosTerminalLog", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Amount")
                        .HasColumnType("REAL");

                    b.Property<string>("AutorizationCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CardName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Cashier")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("DateTime")
                        .HasColumnType("TEXT");

                    b.Property<string>("DeviceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("EcrId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Error")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ErrorId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("InternalNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("InternalYear")
                        .HasColumnType("INTEGER");

                    b.Property<string>("InvoiceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("MerchantSlip")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PaymentVoid")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PosRequest")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PosResponse")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ReferenceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Slip")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TerminalId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TransactionId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("When")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("InvoiceId");

                    // The table name is cased differently from the entity type name, so raw SQL
                    // against this table has to use the name exactly as given here.
                    b.ToTable("InvoiceSIXpaymentsPosTerminalLogs");
                });

            // The item master code table. Group points at ItemGroup and VATRateId points at
            // VatItem through relationships declared later, so VATRateId holds a VatItem key
            // rather than a rate; the rate comes from VatItem's rates.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Item", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Barcode")
                        .HasColumnType("TEXT");

                    b.Property<int>("BatchNumberMode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ComparisonCode")
                        .HasColumnType("TEXT");

                    b.Property<string>("ComparisonId")
                        .HasColumnType("TEXT");

                    b.Property<double?>("CompoundAmount")
                        .HasColumnType("REAL");

                    b.Property<string>("Consignator")
                        .HasColumnType("TEXT");

                    // Five DiscountGroup columns, all required, so every item stores a value in
                    // each of them.
                    b.Property<string>("DiscountGroup1")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("DiscountGroup2")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("DiscountGroup3")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("DiscountGroup4")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("DiscountGroup5")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double>("DiscountPercent")
                        .HasColumnType("REAL");

                    b.Property<string>("Group")
                        .HasColumnType("TEXT");

                    // The image is stored inline as a BLOB in the item row.
                    b.Property<byte[]>("Image")
                        .HasColumnType("BLOB");

                    b.Property<bool>("Inventoriable")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsCommissionItem")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ItemStatus")
                        .HasColumnType("TEXT");

                    // Nullable, so an item can be stored without any sync time.
                    b.Property<DateTime?>("LastSyncTime")
                        .HasColumnType("TEXT");

                    b.Property<string>("MeasurementUnit")
                        .HasColumnType("TEXT");

                    b.Property<double?>("MinimalPrice")
                        .HasColumnType("REAL");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name2")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("NotInUse")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("Price")
                        .HasColumnType("REAL");

                    b.Property<bool>("PrintOnIssueNote")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("PurchasePrice")
                        .HasColumnType("REAL");

                    b.Property<double?>("ReturnFee")
                        .HasColumnType("REAL");

                    b.Property<string>("SearchName")
                        .HasColumnType("TEXT");

                    b.Property<int>("SerialNumberMode")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Supplier")
                        .HasColumnType("TEXT");

                    b.Property<string>("SupplierItemCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Type")
                        .HasColumnType("TEXT");

                    b.Property<string>("VATRateId")
                        .HasColumnType("TEXT");

                    b.Property<string>("VoucherClause")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("VoucherType")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // Barcode, Group, SearchName and VATRateId are indexed; Name is not, so a
                    // search by Name alone reads every row.
                    b.HasIndex("Barcode");

                    b.HasIndex("Group");

                    b.HasIndex("SearchName");

                    b.HasIndex("VATRateId");

                    b.ToTable("_CodeTable.Item", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // All four ids are required strings, but none has an index or a relationship, so EF
            // Core never joins them to the item, group or super group on its own.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.ItemDiscount", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("BrandGroupId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("GroupId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ItemId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("SuperGroupId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id");

                    b.ToTable("_CodeTable.ItemDiscount", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Active and Deleted are separate non-nullable flags, so a group can be in either
            // state of each independently.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.ItemGroup", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Active")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("Deleted")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id");

                    b.ToTable("_CodeTable.ItemGroup", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // The customer and partner code table. TypeId leads to LegalPersonType through a
            // cascading relationship declared later. VatNumber and LoyalityCardNumber are indexed
            // for lookups; the many contact and address strings are required.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.LegalPerson", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("AccountingBookGroupId")
                        .HasColumnType("TEXT");

                    b.Property<string>("ActionPriceSegmentId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Address")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("City")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ClerkId")
                        .HasColumnType("TEXT");

                    b.Property<string>("CountryCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Discount is a non-nullable double defaulting to 0, while Discount2 and
                    // Discount3 are nullable, so readers have to handle null only for the latter
                    // two.
                    b.Property<double>("Discount")
                        .HasColumnType("REAL");

                    b.Property<double?>("Discount2")
                        .HasColumnType("REAL");

                    b.Property<double?>("Discount3")
                        .HasColumnType("REAL");

                    b.Property<string>("DiscountGroupId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("EMail")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("GSM")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("GroupDiscount")
                        .HasColumnType("TEXT");

                    b.Property<string>("IBANNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("IdentificationNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("LastSyncTime")
                        .HasColumnType("TEXT");

                    b.Property<string>("LoyalityCardNumber")
                        .HasColumnType("TEXT");

                    b.Property<bool>("LoyalityCardValid")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("PaymentInDays")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PhoneNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PostCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PriceSegmentId")
                        .HasColumnType("TEXT");

                    b.Property<string>("RegistrationNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("StreetNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TypeId")
                        .HasColumnType("TEXT");

                    b.Property<int>("VATLiability")
                        .HasColumnType("INTEGER");

                    b.Property<string>("VatNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // Not unique, so two legal persons can share a card number here, and a lookup
                    // by card number can return more than one row.
                    b.HasIndex("LoyalityCardNumber");

                    b.HasIndex("TypeId");

                    b.HasIndex("VatNumber");

                    b.ToTable("_CodeTable.LegalPerson", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // The same Id-and-Name shape with a non-unique index on Id; the table is kept out of
            // migrations.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.LegalPersonDiscountGroup", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id");

                    b.ToTable("_CodeTable.LegalPersonDiscountGroup", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Name is indexed besides Id; legal persons refer to this table through TypeId.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.LegalPersonType", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id");

                    b.HasIndex("Name");

                    b.ToTable("_CodeTable.LegalPersonType", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Every column is required, including the consignment warehouse and every segment and
            // book id, but none is tied to another entity by a relationship, so stored ids are not
            // checked against those tables.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.OrderBook", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("AccountingBookGroupId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ActionPriceSegmentId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("BusinessPremiseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ConsigmentWarehouseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("Consignment")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CostCenterId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("InvoiceBookId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PriceSegmentId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("WarehouseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("_CodeTable.OrderBook", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // ItemId is a required foreign key to Item's Id, declared later with no cascade;
            // EANCode is indexed for lookup by code.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PLUCode", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("EANCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ItemId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("EANCode");

                    b.HasIndex("ItemId");

                    b.ToTable("_CodeTable.PLUCode", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // A parameter scoped by company, premise, device and user, all required strings. There
            // is no index other than the key, so finding a parameter by Name and scope reads the
            // whole table.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Parameter", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("BuisnessPremiseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CompanyId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ElectronicDeviceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("UserId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Value")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Nullable int, so code reading it has to handle null as well as 0.
                    b.Property<int?>("ViewMode")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("_CodeTable.Parameter", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Lookups by Name can use the index; InputSequence and Type are non-nullable ints
            // defaulting to 0.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PaymentCards", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("CardNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("InputSequence")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsCash")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PaymentCardID")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PosConnectionKeywords")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.Property<string>("TypeName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.HasIndex("Name");

                    b.ToTable("_CodeTable.PaymentCards", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // The usual Id-and-Name shape plus a required Type string, with Name indexed.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PaymentMethodType", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Type")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.HasIndex("Name");

                    b.ToTable("_CodeTable.PaymentMethodType", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Migration-managed, unlike most configuration tables. Only DeviceName is required;
            // the interface, port, printer and settings columns are all nullable, and there is no
            // index besides the key.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PosHardware", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int?>("DeviceInterface")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DeviceName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("DeviceType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("IP")
                        .HasColumnType("TEXT");

                    b.Property<string>("PlatformInterface")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Port")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("PrinterDriverId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PrinterName")
                        .HasColumnType("TEXT");

                    b.Property<string>("SerialPort")
                        .HasColumnType("TEXT");

                    b.Property<string>("Settings")
                        .HasColumnType("TEXT");

                    b.Property<string>("TypeId")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PosHardware");
                });

            // Also migration-managed, and differs from Parameter: the company, premise and device
            // scope columns are nullable and there is no UserId, so a row can hold a value that
            // applies without a device or premise.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PosParameter", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("BuisnessPremiseId")
                        .HasColumnType("TEXT");

                    b.Property<string>("CompanyId")
                        .HasColumnType("TEXT");

                    b.Property<string>("ElectronicDeviceId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Value")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("PosParameter");
                });

            // CharWidth, PaperType and ReportType are non-nullable ints defaulting to 0; Json and
            // Name are required, with no index besides the key.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PosReport", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int>("CharWidth")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Json")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("PaperType")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ReportType")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("_CodeTable.PosReport", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Code alone is not unique, but a given Code can appear only once per CountryCode;
            // City is indexed for lookup by city.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PostalNumber", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("City")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Code")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CodeUser")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CountryAbbreviation")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("CountryCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("City");

                    // The composite unique index lets the same Code exist under two different
                    // country codes, while a second row with the same Code and the same
                    // CountryCode breaks it.
                    b.HasIndex("Code", "CountryCode")
                        .IsUnique();

                    b.ToTable("_CodeTable.PostalNumber", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Name is indexed for lookup; Preset is a required string.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PresetView", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Preset")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Name");

                    b.ToTable("_CodeTable.PresetView", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // The parent of PriceListItem rows through the Items collection; deleting a list
            // cascades to its items. StartDate and EndDate are nullable, so a list can be open at
            // either end.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PriceList", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<bool>("DiscountsToZero")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("EndDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("StartDate")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id");

                    b.ToTable("_CodeTable.PriceList", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Carries no reference navigation to its list, only the PriceListId foreign key, so
            // code going from an item to its list must query by that id. The five quantity
            // thresholds and five threshold prices are separate nullable pairs.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PriceListItem", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<double?>("DiscountPercent")
                        .HasColumnType("REAL");

                    b.Property<bool?>("DiscountPercentToZero")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("EndDate")
                        .HasColumnType("TEXT");

                    b.Property<bool>("HasDiscount")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ItemCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PriceListId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("SellingPrice")
                        .HasColumnType("REAL");

                    b.Property<double?>("SellingPriceWithoutVAT")
                        .HasColumnType("REAL");

                    b.Property<DateTime?>("StartDate")
                        .HasColumnType("TEXT");

                    b.Property<double?>("ThresholdQuantity1")
                        .HasColumnType("REAL");

                    b.Property<double?>("ThresholdQuantity2")
                        .HasColumnType("REAL");

                    b.Property<double?>("ThresholdQuantity3")
                        .HasColumnType("REAL");

                    b.Property<double?>("ThresholdQuantity4")
                        .HasColumnType("REAL");

                    b.Property<double?>("ThresholdQuantity5")
                        .HasColumnType("REAL");

                    b.Property<double?>("ThresholdQuantityPrice1")
                        .HasColumnType("REAL");

                    b.Property<double?>("ThresholdQuantityPrice2")
                        .HasColumnType("REAL");

                    b.Property<double?>("ThresholdQuantityPrice3")
                        .HasColumnType("REAL");

                    b.Property<double?>("ThresholdQuantityPrice4")
                        .HasColumnType("REAL");

                    b.Property<double?>("ThresholdQuantityPrice5")
                        .HasColumnType("REAL");

                    b.HasKey("Id");

                    b.HasIndex("ItemCode");

                    b.HasIndex("PriceListId");

                    b.ToTable("_CodeTable.PriceListItem", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Links a legal person to a main and a special-offer price list by required ids; only
            // LegalPersonId is indexed, and none of the three is tied by a relationship.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PriceListLegalPerson", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("LegalPersonId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("MainPriceListId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("SpecilOfferPriceListId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("LegalPersonId");

                    b.ToTable("_CodeTable.PriceListLegalPerson", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Guid is a required string column, not a CLR Guid, and IsDefault is a non-nullable
            // flag.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PriceSegment", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Guid")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("IsDefault")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id");

                    b.ToTable("_CodeTable.PriceSegment", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Six numbered station pairs, each a required code with a nullable balance, stored as
            // twelve separate columns next to the starting balance and date.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Register", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<bool>("SplitByLegalPerson")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("StartingBalance")
                        .HasColumnType("REAL");

                    b.Property<DateTime?>("StartingDate")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Station1Balance")
                        .HasColumnType("REAL");

                    b.Property<string>("Station1Code")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("Station2Balance")
                        .HasColumnType("REAL");

                    b.Property<string>("Station2Code")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("Station3Balance")
                        .HasColumnType("REAL");

                    b.Property<string>("Station3Code")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("Station4Balance")
                        .HasColumnType("REAL");

                    b.Property<string>("Station4Code")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("Station5Balance")
                        .HasColumnType("REAL");

                    b.Property<string>("Station5Code")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("Station6Balance")
                        .HasColumnType("REAL");

                    b.Property<string>("Station6Code")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.HasIndex("Name");

                    b.ToTable("_CodeTable.Register", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Migration-managed register entries. The unique index on Year, Number and Type keeps
            // one row per combination, while Date is indexed for range queries.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.RegisterEntry", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<int>("BookingType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("BusinessPremiseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Date")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("DateInflow")
                        .HasColumnType("TEXT");

                    b.Property<string>("ElectronicDeviceId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<double?>("Expense")
                        .HasColumnType("REAL");

                    b.Property<string>("ExpenseType")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("FURSInvoiceNumber")
                        .HasColumnType("INTEGER");

                    b.Property<double?>("Inflow")
                        .HasColumnType("REAL");

                    b.Property<string>("InvoiceNumber")
                        .HasColumnType("TEXT");

                    b.Property<int?>("InvoiceYear")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsSynced")
                        .HasColumnType("INTEGER");

                    b.Property<string>("LedgerAccount")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("LegalPersonId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("LegalPersonName")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Note")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Number")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("OriginalDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("OriginalRegister")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("RegisterId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("TransferDate")
                        .HasColumnType("TEXT");

                    b.Property<int>("Type")
                        .HasColumnType("INTEGER");

                    b.Property<string>("WarehouseCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int?>("Year")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.HasIndex("Date");

                    // Year is nullable, and SQLite treats NULLs as distinct in a unique index, so
                    // two entries with the same Number and Type but no Year do not conflict, while
                    // two with Year 7, Number "15" and Type 1 do.
                    b.HasIndex("Year", "Number", "Type")
                        .IsUnique();

                    b.ToTable("RegisterEntry");
                });

            // The usual code-table shape with a unique index on Id and an index on Name.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.RegisterExpenseType", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.HasIndex("Name");

                    b.ToTable("_CodeTable.RegisterExpenseType", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Each serial number records the document it came from by DocumentId and DocumentType,
            // with no relationship to any document table. ItemCode and LegalPersonId are indexed,
            // and only LegalPersonId is tied to another entity.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.SerialNumber", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<DateTime?>("Date")
                        .HasColumnType("TEXT");

                    b.Property<string>("DocumentId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<int>("DocumentType")
                        .HasColumnType("INTEGER");

                    b.Property<string>("ItemCode")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("LegalPersonId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Value")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("WarehouseId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.HasIndex("ItemCode");

                    b.HasIndex("LegalPersonId");

                    b.ToTable("_CodeTable.SerialNumber", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // ShopId is not unique on its own: the composite unique index allows the same ShopId
            // under different legal persons but not twice for the same one. LegalPersonId is
            // nullable and also indexed alone.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Shop", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Address")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("LegalPersonId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name1")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Name2")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PostNumber")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("ShopId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("LegalPersonId");

                    b.HasIndex("ShopId", "LegalPersonId")
                        .IsUnique();

                    b.ToTable("_CodeTable.Shop", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Title and Content are required strings; Title has no index, so a lookup by title
            // reads every row.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Text", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Content")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Title")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("_CodeTable.Text", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Same columns as ButtonSchema: a flag, a required name, a required schema string, and
            // no secondary index.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.TileSchema", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Active")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("Schema")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("_CodeTable.TileSchema", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // A VAT code with a name; its rates live in VatItemRate and are reached through the
            // VatRates collection declared at the end.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.VatItem", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("_CodeTable.VatItem", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Rate and StartDate are both nullable; the index on StartDate supports looking up the
            // rate that applies at a given date.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.VatItemRate", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<double?>("Rate")
                        .HasColumnType("REAL");

                    b.Property<DateTime?>("StartDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("VatItemId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("StartDate");

                    b.HasIndex("VatItemId");

                    b.ToTable("_CodeTable.VatItemRate", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // The usual code-table shape with a unique index on Id; Name is required but not
            // indexed.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Warehouse", b =>
                {
                    b.Property<string>("Id")
                        .HasColumnType("TEXT");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("Id")
                        .IsUnique();

                    b.ToTable("_CodeTable.Warehouse", null, t =>
                        {
                            t.ExcludeFromMigrations();
                        });
                });

            // Relationships start here, after every entity's properties, so each principal named
            // below is already part of the model. Calling Entity again with the same name adds to
            // the existing Batch entity rather than creating a second one.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Batch", b =>
                {
                    // LegalPersonId is nullable, so a batch may have no legal person. NoAction
                    // means deleting a legal person does not delete its batches.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.LegalPerson", "LegalPerson")
                        .WithMany()
                        .HasForeignKey("LegalPersonId")
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("LegalPerson");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNoteAdvance", b =>
                {
                    // DeliveryNoteId is nullable and IsRequired is absent, so the advance may
                    // exist without a note; Cascade still removes the advances of a deleted note.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNote", "DeliveryNote")
                        .WithMany("DeliveryNoteAdvances")
                        .HasForeignKey("DeliveryNoteId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("DeliveryNote");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNoteItem", b =>
                {
                    // The self-reference: CompoundId points at another line of the same entity,
                    // whose ComponentItems collection lists the lines pointing at it. Deleting a
                    // compound line cascades to its components, and they cascade to theirs.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNoteItem", "CompoundItem")
                        .WithMany("ComponentItems")
                        .HasForeignKey("CompoundId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // Deleting a note cascades to every one of its lines; a component line is
                    // reached both through its note and through its compound line, and either path
                    // removes it.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNote", "DeliveryNote")
                        .WithMany("DeliveryNoteItems")
                        .HasForeignKey("DeliveryNoteId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("CompoundItem");

                    b.Navigation("DeliveryNote");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNotePrintCopy", b =>
                {
                    // IsRequired makes the foreign key mandatory, so a print copy cannot be saved
                    // without a note, and deleting the note deletes the copy.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNote", "DeliveryNote")
                        .WithMany("DeliveryNotePrintCopies")
                        .HasForeignKey("DeliveryNoteId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("DeliveryNote");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Inventory", b =>
                {
                    // The foreign key ItemCode points at Item's primary key Id. Both tables are
                    // excluded from migrations, so no migration emits this constraint; EF Core
                    // still uses it to join Item to Inventory.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Item", "Item")
                        .WithMany()
                        .HasForeignKey("ItemCode")
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("Item");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.FURSLog", b =>
                {
                    // No OnDelete is given, so EF Core's default for an optional relationship
                    // applies, and log rows are not deleted together with their invoice by any
                    // cascade stated here.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Invoice.Invoice", "Invoice")
                        .WithMany("FURSLogs")
                        .HasForeignKey("InvoiceId");

                    b.Navigation("Invoice");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceChanges", b =>
                {
                    // The collection on Invoice is named InvoicePaymentChanges; renaming that
                    // property without changing this string makes the next comparison see a
                    // different relationship.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Invoice.Invoice", "Invoice")
                        .WithMany("InvoicePaymentChanges")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Invoice");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceItem", b =>
                {
                    // Same self-reference as the delivery note line: deleting a compound invoice
                    // line cascades to its component lines.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceItem", "CompoundItem")
                        .WithMany("ComponentItems")
                        .HasForeignKey("CompoundId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // InvoiceId is nullable and the relationship is not marked required, but
                    // Cascade still deletes every line of a deleted invoice.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Invoice.Invoice", "Invoice")
                        .WithMany("InvoiceItems")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("CompoundItem");

                    b.Navigation("Invoice");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceLannezoPosTerminalLog", b =>
                {
                    // Required and cascading: deleting an invoice deletes its rows in this log
                    // table, so the log does not outlive the invoice.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Invoice.Invoice", "Invoice")
                        .WithMany("InvoiceLannezoPosTerminalLogs")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Invoice");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceMonriPosTerminalLog", b =>
                {
                    // Same rule as the log above: the foreign key is required, and deleting an
                    // invoice deletes these rows.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Invoice.Invoice", "Invoice")
                        .WithMany("InvoiceMonriPosTerminalLogs")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Invoice");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoicePayment", b =>
                {
                    // Deleting an invoice deletes its payments, and a payment cannot be saved
                    // without an invoice.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Invoice.Invoice", "Invoice")
                        .WithMany("InvoicePayments")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Invoice");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoicePosTerminalLog", b =>
                {
                    // The inverse navigation on Invoice is InvoiceBankartPosTerminalLogs; this
                    // string and the property name on Invoice must stay identical.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Invoice.Invoice", "Invoice")
                        .WithMany("InvoiceBankartPosTerminalLogs")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Invoice");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoicePrintCopy", b =>
                {
                    // Deleting an invoice deletes its print copies, and a copy cannot be saved
                    // without one.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Invoice.Invoice", "Invoice")
                        .WithMany("InvoicePrintCopies")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Invoice");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceSIXPaymentsPosTerminalLog", b =>
                {
                    // Required and cascading like the other terminal logs, with the collection on
                    // Invoice named InvoiceSIXPaymentsPosTerminalLogs.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Invoice.Invoice", "Invoice")
                        .WithMany("InvoiceSIXPaymentsPosTerminalLogs")
                        .HasForeignKey("InvoiceId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Invoice");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Item", b =>
                {
                    // The column Group is the foreign key to ItemGroup's Id, and the navigation is
                    // ItemGroup; deleting a group does not delete its items.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.ItemGroup", "ItemGroup")
                        .WithMany()
                        .HasForeignKey("Group")
                        .OnDelete(DeleteBehavior.NoAction);

                    // VATRateId is the foreign key to VatItem's Id and the navigation is ItemVat,
                    // so reaching an item's actual rate goes Item to VatItem to VatRates.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.VatItem", "ItemVat")
                        .WithMany()
                        .HasForeignKey("VATRateId")
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("ItemGroup");

                    b.Navigation("ItemVat");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.LegalPerson", b =>
                {
                    // Cascade here means that when EF Core deletes a LegalPersonType, it also
                    // deletes the LegalPerson rows it is tracking with that TypeId. Both tables
                    // are excluded, so no migration emits the constraint itself.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.LegalPersonType", "Type")
                        .WithMany()
                        .HasForeignKey("TypeId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.Navigation("Type");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PLUCode", b =>
                {
                    // IsRequired makes ItemId mandatory, while NoAction keeps PLU codes when an
                    // item is deleted.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.Item", "Item")
                        .WithMany()
                        .HasForeignKey("ItemId")
                        .OnDelete(DeleteBehavior.NoAction)
                        .IsRequired();

                    b.Navigation("Item");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PriceListItem", b =>
                {
                    // The null navigation name means PriceListItem has no property pointing at its
                    // list; only PriceList.Items exists. Deleting a list cascades to its items.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.PriceList", null)
                        .WithMany("Items")
                        .HasForeignKey("PriceListId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.SerialNumber", b =>
                {
                    // Same optional, non-cascading link to LegalPerson as on Batch, through a
                    // nullable LegalPersonId.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.LegalPerson", "LegalPerson")
                        .WithMany()
                        .HasForeignKey("LegalPersonId")
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("LegalPerson");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Shop", b =>
                {
                    // Optional and non-cascading; deleting a legal person leaves its shops in
                    // place.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.LegalPerson", "LegalPerson")
                        .WithMany()
                        .HasForeignKey("LegalPersonId")
                        .OnDelete(DeleteBehavior.NoAction);

                    b.Navigation("LegalPerson");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.VatItemRate", b =>
                {
                    // Required and cascading: deleting a VAT code deletes all its dated rates, and
                    // a rate cannot exist without its VatItem.
                    b.HasOne("miteRen.Core.Domain.Client.Entities.VatItem", "VatItem")
                        .WithMany("VatRates")
                        .HasForeignKey("VatItemId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("VatItem");
                });

            // This last section registers the collection navigations on the principal types. Each
            // name must match a WithMany string above and a property on the entity class, or the
            // model will not line up with the relationships.
            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNote", b =>
                {
                    b.Navigation("DeliveryNoteAdvances");

                    b.Navigation("DeliveryNoteItems");

                    b.Navigation("DeliveryNotePrintCopies");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.DeliveryNote.DeliveryNoteItem", b =>
                {
                    // ComponentItems is the inverse of CompoundItem on the same entity, so one
                    // line's components are the lines whose CompoundId equals its Id.
                    b.Navigation("ComponentItems");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.Invoice", b =>
                {
                    // Nine collections on Invoice, one per dependent relationship declared above;
                    // several names, such as InvoiceBankartPosTerminalLogs and
                    // InvoicePaymentChanges, differ from the dependent type names.
                    b.Navigation("FURSLogs");

                    b.Navigation("InvoiceBankartPosTerminalLogs");

                    b.Navigation("InvoiceItems");

                    b.Navigation("InvoiceLannezoPosTerminalLogs");

                    b.Navigation("InvoiceMonriPosTerminalLogs");

                    b.Navigation("InvoicePaymentChanges");

                    b.Navigation("InvoicePayments");

                    b.Navigation("InvoicePrintCopies");

                    b.Navigation("InvoiceSIXPaymentsPosTerminalLogs");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.Invoice.InvoiceItem", b =>
                {
                    // The inverse of CompoundItem on invoice lines, with the same rule as on
                    // delivery note lines.
                    b.Navigation("ComponentItems");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.PriceList", b =>
                {
                    // The only navigation between the price list and its items; items reach their
                    // list only through PriceListId.
                    b.Navigation("Items");
                });

            modelBuilder.Entity("miteRen.Core.Domain.Client.Entities.VatItem", b =>
                {
                    // The collection of dated rates for a VAT code, the inverse of
                    // VatItemRate.VatItem; the StartDate index on the rate table supports choosing
                    // the rate that applies.
                    b.Navigation("VatRates");
                });
#pragma warning restore 612, 618
        }
    }
}
