/*
 * Defines the Entity Framework Core model for the code tables: DbSet properties expose each table,
 * and OnModelCreating hands each entity's builder to a matching static configuration class. The
 * provider and connection are not chosen here. They arrive through the options passed to the
 * constructor, which both the runtime factory and the design-time factory supply. EF builds the
 * model once for the context type and caches it, so these configuration calls take effect before
 * any query or migration uses the model.
 */
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities;
using miteRen.CodeTableMigrations.Configurations;

namespace miteRen.CodeTableMigrations;
/// <summary>
/// Each instance tracks its own loaded entities and pending changes, so the factories create a
/// fresh context for each unit of work rather than sharing one.
/// </summary>
public class CodeTableDbContext : DbContext
{
    /// <summary>
    /// All provider and connection settings come from options. OnConfiguring is not overridden, so
    /// a context built from unconfigured options has no database to talk to.
    /// </summary>
    public CodeTableDbContext(DbContextOptions<CodeTableDbContext> options)
        : base(options)
    {
    }

    /// <summary>
    /// The sets are declared nullable, but DbContext assigns every public DbSet property that has a
    /// setter when the context is constructed, so at runtime they are populated. Each entity listed
    /// here is also configured explicitly in OnModelCreating below.
    /// </summary>
    public DbSet<Item>? Items { get; set; }
    public DbSet<ComponentItem>? ComponentItems { get; set; }
    public DbSet<ItemGroup>? ItemGroups { get; set; }
    public DbSet<Inventory>? Inventory { get; set; }
    public DbSet<LegalPerson>? LegalPersons { get; set; }
    public DbSet<LegalPersonType>? LegalPersonTypes { get; set; }
    public DbSet<TileSchema>? TileSchema { get; set; }
    public DbSet<Parameter>? Parameter { get; set; }
    public DbSet<Cashier>? Cashiers { get; set; }
    public DbSet<PosReport>? PosReport { get; set; }
    public DbSet<VatItem>? VatItems { get; set; }
    public DbSet<VatItemRate>? VatItemsRates { get; set; }
    public DbSet<Country>? Countries { get; set; }
    public DbSet<EANCode>? EANCodes { get; set; }
    public DbSet<EANCodeConfig>? EANCodeConfigurations { get; set; }
    public DbSet<PLUCode>? PLUCodes { get; set; }
    public DbSet<PaymentCards>? PaymentCards { get; set; }
    public DbSet<PaymentMethodType>? PaymentMethodTypes { get; set; }
    public DbSet<PriceSegment>? PriceSegment { get; set; }
    public DbSet<PriceList>? PriceList { get; set; }
    public DbSet<PriceListItem>? PriceListItem { get; set; }

    /// <summary>
    /// The entity type is written with its full namespace here and again in OnModelCreating, so
    /// both places name the same domain Discount type.
    /// </summary>
    public DbSet<miteRen.Core.Domain.Client.Entities.Discount>? Discount { get; set; }
    public DbSet<Discount2>? Discount2 { get; set; }
    public DbSet<ItemDiscount>? ItemDiscount { get; set; }
    public DbSet<DiscountGroup>? DiscountGroup { get; set; }
    public DbSet<LegalPersonDiscountGroup>? LegalPersonDiscountGroups { get; set; }
    public DbSet<PriceListLegalPerson>? PriceListLegalPerson { get; set; }

    public DbSet<PostalNumber>? PostalNumbers { get; set; }
    public DbSet<Register>? Register { get; set; }
    public DbSet<RegisterExpenseType>? RegisterExpenseType { get; set; }
    public DbSet<SerialNumber>? SerialNumbers { get; set; }
    public DbSet<Batch>? Batches { get; set; }
    public DbSet<Shop>? Shops { get; set; }
    public DbSet<Warehouse>? Warehouses { get; set; }
    public DbSet<Text>? Texts { get; set; }
    public DbSet<CostCenter>? CostCenters { get; set; }
    public DbSet<CostUnit>? CostUnits { get; set; }
    public DbSet<Analytic>? Analytics { get; set; }
    public DbSet<Clerk>? Clerks { get; set; }
    public DbSet<AccountingBookGroup>? AccountingBookGroups { get; set; }
    public DbSet<OrderBook>? OrderBooks { get; set; }

    /// <summary>
    /// Each line passes one entity's EntityTypeBuilder to a static method that applies that
    /// entity's mapping. If a line for a DbSet entity were dropped, that entity would stay in the
    /// model through its DbSet but fall back to EF conventions alone.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        ItemConfiguration.ApplyConfiguration(modelBuilder.Entity<Item>());
        ComponentItemConfiguration.ApplyConfiguration(modelBuilder.Entity<ComponentItem>());
        ItemGroupConfiguration.ApplyConfiguration(modelBuilder.Entity<ItemGroup>());
        InventoryConfiguration.ApplyConfiguration(modelBuilder.Entity<Inventory>());
        LegalPersonConfiguration.ApplyConfiguration(modelBuilder.Entity<LegalPerson>());
        LegalPersonTypeConfiguration.ApplyConfiguration(modelBuilder.Entity<LegalPersonType>());
        // TileSchema, Parameter and PosReport take their configuration classes through a
        // Configuration qualifier rather than the imported Configurations namespace.
        Configuration.TileSchemaConfiguration.ApplyConfiguration(modelBuilder.Entity<TileSchema>());
        Configuration.ParameterConfiguration.ApplyConfiguration(modelBuilder.Entity<Parameter>());
        CashierConfiguration.ApplyConfiguration(modelBuilder.Entity<Cashier>());
        CountryConfiguration.ApplyConfiguration(modelBuilder.Entity<Country>());
        EANCodeConfiguration.ApplyConfiguration(modelBuilder.Entity<EANCode>());
        EANCodeConfigConfiguration.ApplyConfiguration(modelBuilder.Entity<EANCodeConfig>());
        PLUCodeConfiguration.ApplyConfiguration(modelBuilder.Entity<PLUCode>());
        PaymentCardsConfiguration.ApplyConfiguration(modelBuilder.Entity<PaymentCards>());
        PaymentMethodTypeConfiguration.ApplyConfiguration(modelBuilder.Entity<PaymentMethodType>());
        Configuration.PosReportConfiguration.ApplyConfiguration(modelBuilder.Entity<PosReport>());
        VatItemConfiguration.ApplyConfiguration(modelBuilder.Entity<VatItem>());
        VatItemRateConfiguration.ApplyConfiguration(modelBuilder.Entity<VatItemRate>());
        PriceSegmentConfiguration.ApplyConfiguration(modelBuilder.Entity<PriceSegment>());
        PricelistConfiguration.ApplyConfiguration(modelBuilder.Entity<PriceList>());
        PricelistItemConfiguration.ApplyConfiguration(modelBuilder.Entity<PriceListItem>());
        PricelistLegalPersonConfiguration.ApplyConfiguration(modelBuilder.Entity<PriceListLegalPerson>());
        DiscountConfiguration.ApplyConfiguration(modelBuilder.Entity<miteRen.Core.Domain.Client.Entities.Discount>());
        Discount2Configuration.ApplyConfiguration(modelBuilder.Entity<Discount2>());
        DiscountGroupConfiguration.ApplyConfiguration(modelBuilder.Entity<DiscountGroup>());
        ItemDiscountConfiguration.ApplyConfiguration(modelBuilder.Entity<ItemDiscount>());
        LegalPersonDiscountGroupConfiguration.ApplyConfiguration(modelBuilder.Entity<LegalPersonDiscountGroup>());
        // PresetView has no DbSet property on this context. This call alone puts it into the model
        // and its migrations, and code reaches it through Set<PresetView>().
        Configurations.PresetViewConfiguration.ApplyConfiguration(modelBuilder.Entity<PresetView>());
        PostalNumberConfiguration.ApplyConfiguration(modelBuilder.Entity<PostalNumber>());
        RegisterConfiguration.ApplyConfiguration(modelBuilder.Entity<Register>());
        RegisterExpenseTypeConfiguration.ApplyConfiguration(modelBuilder.Entity<RegisterExpenseType>());
        SerialNumberConfiguration.ApplyConfiguration(modelBuilder.Entity<SerialNumber>());
        BatchConfiguration.ApplyConfiguration(modelBuilder.Entity<Batch>());
        ShopConfiguration.ApplyConfiguration(modelBuilder.Entity<Shop>());
        WarehouseConfiguration.ApplyConfiguration(modelBuilder.Entity<Warehouse>());
        TextConfiguration.ApplyConfiguration(modelBuilder.Entity<Text>());
        CostCenterConfiguration.ApplyConfiguration(modelBuilder.Entity<CostCenter>());
        CostUnitConfiguration.ApplyConfiguration(modelBuilder.Entity<CostUnit>());
        AnalyticConfiguration.ApplyConfiguration(modelBuilder.Entity<Analytic>());
        ClerkConfiguration.ApplyConfiguration(modelBuilder.Entity<Clerk>());
        AccountingBookGroupConfiguration.ApplyConfiguration(modelBuilder.Entity<AccountingBookGroup>());
        OrderBookConfiguration.ApplyConfiguration(modelBuilder.Entity<OrderBook>());
        base.OnModelCreating(modelBuilder);
    }

    /// <summary>
    /// Disposes the context through the base class, then tells the garbage collector that no
    /// finalizer needs to run for this object.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        GC.SuppressFinalize(this);
    }
}
