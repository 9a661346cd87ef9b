/*
 * Defines the Entity Framework Core context for the point-of-sale SQLite database, with one set
 * per stored entity. Document entities such as invoices and delivery notes get their own mappings,
 * while code-table entities get names built from CodeTableAlias. Whenever the context's connection
 * goes from closed to open, a StateChange handler attaches a second SQLite file under that alias;
 * the injected path provider locates the file. MigrateDatabase raises a flag that turns the attach
 * off for the length of a migration, and Dispose unhooks the handler before the context is torn
 * down.
 */
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Core.Domain.Client.Entities.DeliveryNote;
using miteRen.Core.Domain.Client.Entities.Invoice;
using miteRen.Infrastructure.Client.Persistence.App.Configurations;
using miteRen.Infrastructure.Client;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using System.Data;

namespace miteRen.Infrastructure.Client.Persistence.App
{
    public class PosDbContext : DbContext
    {
        /// <summary>
        /// Alias given to the attached code-table file, and the prefix of every code-table name
        /// built in OnModelCreating: '_CodeTable' + '.Item' gives '_CodeTable.Item', the form
        /// SQLite uses to name a table inside a database attached under that alias. Both uses read
        /// this one constant, so they stay in step if it changes.
        /// </summary>
        public const string CodeTableAlias = "_CodeTable";

        /// <summary>
        /// Static, so one instance serves every context of this type; OnConfiguring registers it on
        /// each context's options.
        /// </summary>
        private static readonly CodeTableCommandInterceptor _codeTableInterceptor = new();
        /// <summary>
        /// True only while MigrateDatabase is awaiting the migration; while it is set, connection
        /// opens skip attaching the code-table file. It is per instance, so it affects only this
        /// context's connection.
        /// </summary>
        private bool isMigrating = false;

        /// <summary>
        /// The StateChange handler is hooked up before PathProvider is assigned. That order works
        /// because the handler reads PathProvider only when the connection later opens, so anything
        /// that opens the connection here would have to move below the assignment.
        /// </summary>
        public PosDbContext(DbContextOptions<PosDbContext> options, IPosAppDataStoragePathProvider pathProvider)
            : base(options)
        {
            EnableConnectionState();
            PathProvider = pathProvider;
        }

        /// <summary>
        /// Reacts only to the two clean transitions: Closed to Open runs OnConnectionOpened, and
        /// Open to Closed runs OnConnectionClosed. Any other pair, for example Open to Broken,
        /// reaches neither hook.
        /// </summary>
        private void PosDbContext_StateChange(object sender, StateChangeEventArgs e)
        {
            if (e.CurrentState == ConnectionState.Open && e.OriginalState == ConnectionState.Closed)
            {
                OnConnectionOpened(sender);
            }
            else if (e.CurrentState == ConnectionState.Closed && e.OriginalState == ConnectionState.Open)
            {
                OnConnectionClosed(sender);
            }
        }

        // Tables

        #region Invoice

        public DbSet<Invoice> Invoices { get; set; }
        public DbSet<InvoiceItem> InvoiceItems { get; set; }
        public DbSet<InvoicePayment> InvoicePayments { get; set; }
        public DbSet<InvoiceChanges> InvoiceChanges { get; set; }
        public DbSet<InvoicePrintCopy> InvoicePrintCopies { get; set; }
        public DbSet<InvoicePosTerminalLog> InvoicePosTerminalLogs { get; set; }
        public DbSet<InvoiceSIXPaymentsPosTerminalLog> InvoiceSIXpaymentsPosTerminalLogs { get; set; }
        public DbSet<InvoiceLannezoPosTerminalLog> InvoiceLannezoPosTerminalLogs { get; set; }
        public DbSet<InvoiceMonriPosTerminalLog> InvoiceMonriPosTerminalLogs { get; set; }

        #endregion Invoice

        public DbSet<PosHardware> PosHardware { get; set; }
        public DbSet<PosParameter> PosParameter { get; set; }
        public DbSet<RegisterEntry> RegisterEntry { get; set; }

        public DbSet<FURSLog> FURSLog { get; set; }

        #region DeliveryNote

        public DbSet<DeliveryNote> DeliveryNotes { get; set; }
        public DbSet<DeliveryNoteItem> DeliveryNoteItems { get; set; }
        public DbSet<DeliveryNotePrintCopy> DeliveryNotePrintCopies { get; set; }
        public DbSet<DeliveryNoteAdvance> DeliveryNoteAdvances { get; set; }

        #endregion DeliveryNote


        /// <summary>
        /// The entities from here on are the code-table sets; OnModelCreating maps each of them to
        /// a name that starts with CodeTableAlias rather than to a plain table name.
        /// </summary>
        public DbSet<Item> Items { get; set; }
        public DbSet<ComponentItem> ComponentItems { get; set; }
        public DbSet<ItemGroup> ItemGroups { get; set; }
        public DbSet<Inventory> Inventory { get; set; }
        public DbSet<LegalPerson> LegalPersons { get; set; }
        public DbSet<LegalPersonType> LegalPersonTypes { get; set; }
        public DbSet<Cashier> Cashiers { get; set; }
        public DbSet<TileSchema> TileSchema { get; set; }
        public DbSet<Parameter> Parameter { get; set; }
        public DbSet<PosReport> PosReport { get; set; }
        public DbSet<VatItem> VatItems { get; set; }
        public DbSet<VatItemRate> VatItemsRates { get; set; }

        public DbSet<Country> Countries { get; set; }
        public DbSet<ButtonSchema> ButtonSchema { get; set; }
        public DbSet<EANCode> EANCodes { get; set; }
        public DbSet<EANCodeConfig> EANCodeConfigurations { get; set; }
        public DbSet<PLUCode> PLUCodes { get; set; }
        public DbSet<PaymentCards> PaymentCards { get; set; }
        public DbSet<PaymentMethodType> PaymentMethodType { get; set; }
        public DbSet<PriceSegment> PriceSegment { get; set; }
        public DbSet<PriceList> PriceList { get; set; }
        public DbSet<PriceListItem> PriceListItem { get; set; }
        public DbSet<PriceListLegalPerson> PriceListLegalPerson { get; set; }
        public DbSet<PresetView> PresetView { get; set; }
        public DbSet<Register> Register { get; set; }
        public DbSet<RegisterExpenseType> RegisterExpenseType { get; set; }
        public DbSet<SerialNumber> SerialNumbers { get; set; }
        public DbSet<Batch> Batches { get; set; }
        public DbSet<Discount> Discount { get; set; }
        public DbSet<Discount2> Discount2 { get; set; }
        public DbSet<DiscountGroup> DiscountGroup { get; set; }
        public DbSet<ItemDiscount> ItemDiscount { get; set; }
        public DbSet<LegalPersonDiscountGroup> LegalPersonDiscountGroups { get; set; }
        public DbSet<PostalNumber> PostalNumbers { get; set; }
        public DbSet<Shop> Shops { get; set; }
        public DbSet<Warehouse> Warehouses { get; set; }
        public DbSet<Text> Texts { get; set; }
        public DbSet<CostCenter> CostCenters { get; set; }
        public DbSet<CostUnit> CostUnits { get; set; }
        public DbSet<Analytic> Analytics { get; set; }
        public DbSet<Clerk> Clerks { get; set; }
        public DbSet<AccountingBookGroup> AccountingBookGroups { get; set; }
        public DbSet<OrderBook> OrderBooks { get; set; }

        /// <summary>
        /// Supplies the code-table file path that OnConnectionOpened attaches; it is set once, in
        /// the constructor.
        /// </summary>
        public IPosAppDataStoragePathProvider PathProvider { get; }

        /// <summary>
        /// Runs pending migrations with isMigrating set, so connection opens made by the migration
        /// do not attach the code-table file. The finally block clears the flag even when the
        /// migration throws or the token cancels it, so the next open of this context attaches as
        /// usual.
        /// </summary>
        public async Task MigrateDatabase(CancellationToken cancellationToken = default)
        {
            try
            {
                isMigrating = true;
                await Database.MigrateAsync(cancellationToken);
            }
            finally
            {
                isMigrating = false;
            }
        }

        /// <summary>
        /// Adds the shared static interceptor to this context's options, on top of whatever the
        /// injected options already hold, before calling the base.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.AddInterceptors(_codeTableInterceptor);

            base.OnConfiguring(optionsBuilder);
        }

        protected override void ConfigureConventions(ModelConfigurationBuilder configurationBuilder)
        {
            base.ConfigureConventions(configurationBuilder);

            // SQLite has no decimal column type, so every decimal and nullable decimal property is
            // stored as a double, which the SQLite provider can compare, order and sum in SQL.
            // Values pass through binary floating point on the way: 0.1m is saved as the nearest
            // double and read back by converting that double to decimal. Explicit per-property
            // configuration in the mapping classes still takes precedence over this convention.
            configurationBuilder.Properties<decimal>().HaveConversion<double>();
            configurationBuilder.Properties<decimal?>().HaveConversion<double?>();
        }

        /// <summary>
        /// Applies each entity's mapping class by hand to the builder for that entity. Document
        /// entities come first and take no name argument. Code-table entities follow, each with an
        /// explicit name of the form alias plus '.' plus entity name, together with
        /// enableCodeTableAlias. The base call comes last.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            InvoiceConfiguration.ApplyConfiguration(modelBuilder.Entity<Invoice>());
            InvoiceItemConfiguration.ApplyConfiguration(modelBuilder.Entity<InvoiceItem>());
            InvoicePaymentConfiguration.ApplyConfiguration(modelBuilder.Entity<InvoicePayment>());
            InvoiceChangesConfiguration.ApplyConfiguration(modelBuilder.Entity<InvoiceChanges>());
            InvoicePrintCopyConfiguration.ApplyConfiguration(modelBuilder.Entity<InvoicePrintCopy>());
            InvoicePosTerminalLogConfiguration.ApplyConfiguration(modelBuilder.Entity<InvoicePosTerminalLog>());
            InvoiceSIXPaymentsPosTerminalLogConfiguration.ApplyConfiguration(modelBuilder.Entity<InvoiceSIXPaymentsPosTerminalLog>());
            InvoiceLannezoPosTerminalLogConfiguration.ApplyConfiguration(modelBuilder.Entity<InvoiceLannezoPosTerminalLog>());
            InvoiceMonriPosTerminalLogConfiguration.ApplyConfiguration(modelBuilder.Entity<InvoiceMonriPosTerminalLog>());

            PosHardwareConfiguration.ApplyConfiguration(modelBuilder.Entity<PosHardware>());
            PosParameterConfiguration.ApplyConfiguration(modelBuilder.Entity<PosParameter>());

            RegisterEntryConfiguration.ApplyConfiguration(modelBuilder.Entity<RegisterEntry>());

            FURSLogConfiguration.ApplyConfiguration(modelBuilder.Entity<FURSLog>());

            DeliveryNoteConfiguration.ApplyConfiguration(modelBuilder.Entity<DeliveryNote>());
            DeliveryNoteItemConfiguration.ApplyConfiguration(modelBuilder.Entity<DeliveryNoteItem>());
            DeliveryNotePrintCopyConfiguration.ApplyConfiguration(modelBuilder.Entity<DeliveryNotePrintCopy>());

            // Mapped by DeliveryNoteAdvanceConfiguration through its static helper, in the same
            // way as the other document entities above.
            DeliveryNoteAdvanceConfiguration.ApplyConfiguration(modelBuilder.Entity<DeliveryNoteAdvance>());

            //---
            // CODETABLE

            CodeTableMigrations.Configurations.ItemConfiguration.ApplyConfiguration(modelBuilder.Entity<Item>(), PosDbContext.CodeTableAlias + ".Item", enableCodeTableAlias: true);
            // Each code-table line follows the same pattern as Item: the name passed is
            // CodeTableAlias + '.' + the entity name, for example '_CodeTable.ComponentItem'. The
            // name therefore always matches the alias used by the ATTACH in OnConnectionOpened.
            CodeTableMigrations.Configurations.ComponentItemConfiguration.ApplyConfiguration(modelBuilder.Entity<ComponentItem>(), PosDbContext.CodeTableAlias + ".ComponentItem", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.ItemGroupConfiguration.ApplyConfiguration(modelBuilder.Entity<ItemGroup>(), PosDbContext.CodeTableAlias + ".ItemGroup", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.InventoryConfiguration.ApplyConfiguration(modelBuilder.Entity<Inventory>(), PosDbContext.CodeTableAlias + ".Inventory", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.LegalPersonConfiguration.ApplyConfiguration(modelBuilder.Entity<LegalPerson>(), PosDbContext.CodeTableAlias + ".LegalPerson", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.LegalPersonTypeConfiguration.ApplyConfiguration(modelBuilder.Entity<LegalPersonType>(), PosDbContext.CodeTableAlias + ".LegalPersonType", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.CashierConfiguration.ApplyConfiguration(modelBuilder.Entity<Cashier>(), PosDbContext.CodeTableAlias + ".Cashier", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.CountryConfiguration.ApplyConfiguration(modelBuilder.Entity<Country>(), PosDbContext.CodeTableAlias + ".Country", enableCodeTableAlias: true);
            CodeTableMigrations.Configuration.ButtonSchemaConfiguration.ApplyConfiguration(modelBuilder.Entity<ButtonSchema>(), PosDbContext.CodeTableAlias + ".ButtonSchema", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.EANCodeConfiguration.ApplyConfiguration(modelBuilder.Entity<EANCode>(), PosDbContext.CodeTableAlias + ".EANCode", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.EANCodeConfigConfiguration.ApplyConfiguration(modelBuilder.Entity<EANCodeConfig>(), PosDbContext.CodeTableAlias + ".EANCodeConfig", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.PLUCodeConfiguration.ApplyConfiguration(modelBuilder.Entity<PLUCode>(), PosDbContext.CodeTableAlias + ".PLUCode", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.PaymentCardsConfiguration.ApplyConfiguration(modelBuilder.Entity<PaymentCards>(), PosDbContext.CodeTableAlias + ".PaymentCards", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.PaymentMethodTypeConfiguration.ApplyConfiguration(modelBuilder.Entity<PaymentMethodType>(), PosDbContext.CodeTableAlias + ".PaymentMethodType", enableCodeTableAlias: true);

            CodeTableMigrations.Configuration.ParameterConfiguration.ApplyConfiguration(modelBuilder.Entity<Parameter>(), PosDbContext.CodeTableAlias + ".Parameter", enableCodeTableAlias: true);
            CodeTableMigrations.Configuration.TileSchemaConfiguration.ApplyConfiguration(modelBuilder.Entity<TileSchema>(), PosDbContext.CodeTableAlias + ".TileSchema", enableCodeTableAlias: true);
            CodeTableMigrations.Configuration.PosReportConfiguration.ApplyConfiguration(modelBuilder.Entity<PosReport>(), PosDbContext.CodeTableAlias + ".PosReport", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.VatItemConfiguration.ApplyConfiguration(modelBuilder.Entity<VatItem>(), PosDbContext.CodeTableAlias + ".VatItem", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.VatItemRateConfiguration.ApplyConfiguration(modelBuilder.Entity<VatItemRate>(), PosDbContext.CodeTableAlias + ".VatItemRate", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.PriceSegmentConfiguration.ApplyConfiguration(modelBuilder.Entity<PriceSegment>(), PosDbContext.CodeTableAlias + ".PriceSegment", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.PricelistConfiguration.ApplyConfiguration(modelBuilder.Entity<PriceList>(), PosDbContext.CodeTableAlias + ".PriceList", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.PricelistItemConfiguration.ApplyConfiguration(modelBuilder.Entity<PriceListItem>(), PosDbContext.CodeTableAlias + ".PriceListItem", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.PricelistLegalPersonConfiguration.ApplyConfiguration(modelBuilder.Entity<PriceListLegalPerson>(), PosDbContext.CodeTableAlias + ".PriceListLegalPerson", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.DiscountConfiguration.ApplyConfiguration(modelBuilder.Entity<Discount>(), PosDbContext.CodeTableAlias + ".Discount", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.Discount2Configuration.ApplyConfiguration(modelBuilder.Entity<Discount2>(), PosDbContext.CodeTableAlias + ".Discount2", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.DiscountGroupConfiguration.ApplyConfiguration(modelBuilder.Entity<DiscountGroup>(), PosDbContext.CodeTableAlias + ".DiscountGroup", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.ItemDiscountConfiguration.ApplyConfiguration(modelBuilder.Entity<ItemDiscount>(), PosDbContext.CodeTableAlias + ".ItemDiscount", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.LegalPersonDiscountGroupConfiguration.ApplyConfiguration(modelBuilder.Entity<LegalPersonDiscountGroup>(), PosDbContext.CodeTableAlias + ".LegalPersonDiscountGroup", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.PresetViewConfiguration.ApplyConfiguration(modelBuilder.Entity<PresetView>(), PosDbContext.CodeTableAlias + ".PresetView", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.PostalNumberConfiguration.ApplyConfiguration(modelBuilder.Entity<PostalNumber>(), PosDbContext.CodeTableAlias + ".PostalNumber", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.RegisterConfiguration.ApplyConfiguration(modelBuilder.Entity<Register>(), PosDbContext.CodeTableAlias + ".Register", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.RegisterExpenseTypeConfiguration.ApplyConfiguration(modelBuilder.Entity<RegisterExpenseType>(), PosDbContext.CodeTableAlias + ".RegisterExpenseType", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.SerialNumberConfiguration.ApplyConfiguration(modelBuilder.Entity<SerialNumber>(), PosDbContext.CodeTableAlias + ".SerialNumber", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.BatchConfiguration.ApplyConfiguration(modelBuilder.Entity<Batch>(), PosDbContext.CodeTableAlias + ".Batch", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.ShopConfiguration.ApplyConfiguration(modelBuilder.Entity<Shop>(), PosDbContext.CodeTableAlias + ".Shop", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.WarehouseConfiguration.ApplyConfiguration(modelBuilder.Entity<Warehouse>(), PosDbContext.CodeTableAlias + ".Warehouse", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.TextConfiguration.ApplyConfiguration(modelBuilder.Entity<Text>(), PosDbContext.CodeTableAlias + ".Text", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.CostCenterConfiguration.ApplyConfiguration(modelBuilder.Entity<CostCenter>(), PosDbContext.CodeTableAlias + ".CostCenter", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.CostUnitConfiguration.ApplyConfiguration(modelBuilder.Entity<CostUnit>(), PosDbContext.CodeTableAlias + ".CostUnit", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.AnalyticConfiguration.ApplyConfiguration(modelBuilder.Entity<Analytic>(), PosDbContext.CodeTableAlias + ".Analytic", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.ClerkConfiguration.ApplyConfiguration(modelBuilder.Entity<Clerk>(), PosDbContext.CodeTableAlias + ".Clerk", enableCodeTableAlias: true);

            CodeTableMigrations.Configurations.AccountingBookGroupConfiguration.ApplyConfiguration(modelBuilder.Entity<AccountingBookGroup>(), PosDbContext.CodeTableAlias + ".AccountingBookGroup", enableCodeTableAlias: true);
            CodeTableMigrations.Configurations.OrderBookConfiguration.ApplyConfiguration(modelBuilder.Entity<OrderBook>(), PosDbContext.CodeTableAlias + ".OrderBook", enableCodeTableAlias: true);

            // CODETABLE
            //---

            base.OnModelCreating(modelBuilder);
        }

        protected virtual void OnConnectionOpened(object sender)
        {
            if (isMigrating)
            {
                return;
            }

            if (sender is SqliteConnection sqliteConnection)
            {
                string sqlitePath = PathProvider.GetCodeTableDbFilePath();
                // Runs through Database on the same connection whose StateChange event fired, so
                // the attached alias is visible to the queries that follow on that connection.
                Database.ExecuteSqlRaw("ATTACH DATABASE {0} As '" + CodeTableAlias + "'", sqlitePath);
            }
        }

        /// <summary>
        /// Hook for the Open to Closed transition, virtual so derived contexts can override it. The
        /// base body returns without doing work whether or not a migration is running.
        /// </summary>
        protected virtual void OnConnectionClosed(object sender)
        {
            if (isMigrating)
            {
                return;
            }
        }


        /// <summary>
        /// Subscribes the handler to the context's own DbConnection and is called from the
        /// constructor. Each call adds one more subscription, so two calls without a disable would
        /// attach twice per open; pairing it with DisableConnectionState keeps the count balanced.
        /// </summary>
        protected void EnableConnectionState()
        {
            Database.GetDbConnection().StateChange += PosDbContext_StateChange;
        }

        /// <summary>
        /// Removes one subscription added by EnableConnectionState; removing when none is attached
        /// does nothing.
        /// </summary>
        protected void DisableConnectionState()
        {
            Database.GetDbConnection().StateChange -= PosDbContext_StateChange;
        }

        /// <summary>
        /// Unhooks the handler before base.Dispose, because reaching Database.GetDbConnection on a
        /// disposed context throws. Unhooking also stops the connection from keeping a reference to
        /// this context through the event after disposal.
        /// </summary>
        public override void Dispose()
        {
            DisableConnectionState();
            base.Dispose();

            GC.SuppressFinalize(this);
        }
    }
}
