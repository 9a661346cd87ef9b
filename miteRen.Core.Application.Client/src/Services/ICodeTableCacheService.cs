/*
 * Exposes in-memory code tables such as items, VAT, EAN and PLU codes, payment methods, cashiers
 * and warehouses. Each table is a read-only property holding a list, and many also have a keyed
 * dictionary or lookup. Callers get no setters. Instead the interface offers load, refresh-all,
 * tile-schema refresh and warm-up methods, all of which return tasks.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models.Tiles;
using miteRen.Common.Models.TileSchemas;

namespace miteRen.Core.Application.Client.Services;
public interface ICodeTableCacheService
{
    TileSchemaDefinition TileSchema { get; }
    List<ItemDto> Items { get; }
    Dictionary<string, ItemDto> ItemsMap { get; }
    Dictionary<string, VatItemDto> VatItems { get; }
    /// <summary>
    /// ItemGroups allows null values, so a key can be present with no group; check the value as
    /// well as the key.
    /// </summary>
    Dictionary<string, ItemGroupDto?> ItemGroups { get; }
    List<EANCodeDto> EANCodes { get; }
    /// <summary>
    /// An ILookup groups codes under one string key, so one key can yield several EAN or PLU codes.
    /// A missing key yields an empty sequence rather than an exception.
    /// </summary>
    ILookup<string, EANCodeDto> EANCodesLookup { get; }
    List<EANCodeConfigDto> EANCodeConfigurations { get; }
    List<PLUCodeDto> PLUCodes { get; }
    ILookup<string, PLUCodeDto> PLUCodesLookup { get; }
    /// <summary>
    /// EAN code configurations are keyed by int, unlike the string keys of the other dictionaries.
    /// </summary>
    Dictionary<int, EANCodeConfigDto> EANCodeConfigurationsLookup { get; }
    List<PaymentMethodDto> PaymentMethods { get; }
    Dictionary<string, PaymentMethodDto> PaymentMethodsDictionary { get; }
    List<CountryDto> Countries { get; }
    List<PriceSegmentDto> PriceSegments { get; }
    List<LegalPersonDiscountGroupDto> LegalPersonDiscountGroups { get; }
    List<miteRen.Common.DTOs.Cashier.CashierDto> Cashiers { get; }
    Dictionary<string, miteRen.Common.DTOs.Cashier.CashierDto> CashiersMap { get; }
    List<TextDto> Texts { get; }
    List<WarehouseDto> Warehouses { get; }
    ILookup<string, WarehouseDto> WarehousesLookup { get; }
    List<ShopDto> Shops { get; }
    List<AccountingBookGroupDto> AccountingBookGroups { get; }
    List<CostCenterDto> CostCenters { get; }
    List<CostUnitDto> CostUnits { get; }
    List<ClerkDto> Clerks { get; }
    List<AnalyticDto> Analytics { get; }
    List<OrderBookDto> OrderBooks { get; }
    List<LegalPersonDto> LegalPersons { get; }
    List<PaymentMethodTypeDto> PaymentMethodTypes { get; }
    List<LegalPersonTypeDto> LegalPersonTypes { get; }
    bool AskDraftName { get; }
    /// <summary>
    /// LoadCodeTables reports overall success as a bool, like RefreshAllAsync and
    /// RefreshTileSchema.
    /// </summary>
    Task<bool> LoadCodeTables();
    /// <summary>
    /// Reloads every cached table; false if any loader failed.
    /// </summary>
    Task<bool> RefreshAllAsync();
    Task<bool> RefreshTileSchema();
    /// <summary>Starts loading the tables the register needs first; the task ends when they are loaded.</summary>
    Task WarmUpAsync();
}
