/*
 * Keeps in-memory copies of POS code tables (items, VAT items, EAN and PLU codes, payment methods,
 * cashiers, warehouses and others) that it fetches by sending MediatR queries, and exposes them as
 * properties. Each property loads its table the first time it is read by blocking on the matching
 * private loader, and later reads return the stored copy until a loader runs again. Most loaders
 * send a query and replace the list, together with any dictionary or lookup built from it, only
 * when the reply succeeded and carries data, so a failed fetch keeps the previous copy.
 * WarmUpAsync, LoadCodeTables and RefreshAllAsync call the same loaders in bulk: the first runs
 * them concurrently and the other two run them one after another. The tile schema comes from a POS
 * parameter, then a stored default parameter, then the first schema available.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Cashier;
using miteRen.Common.Models;
using miteRen.Common.Models.TileSchemas;
using miteRen.Core.Application.Client.Features.AccountingBookGroup.Queries;
using miteRen.Core.Application.Client.Features.Analytic.Queries;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Core.Application.Client.Features.Clerk.Queries;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.CostCenter.Queries;
using miteRen.Core.Application.Client.Features.CostUnit.Queries;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Features.Shop.Queries;
using miteRen.Core.Application.Client.Features.TileSchemas;
using miteRen.Core.Application.Client.Features.Warehouse.Queries;
using miteRen.Core.Application.Client.Services;
using MediatR;

namespace miteRen.Infrastructure.Client.Services;

/// <summary>
/// All cached state lives in instance fields, so each instance keeps and loads its own copies.
/// </summary>
public class CodeTableCacheService : ICodeTableCacheService
{
    #region Constructor

    private readonly IMediator Mediator;
    /// <summary>
    /// Used only to read the ButtonSchema parameter in GetButtonSchemaId.
    /// </summary>
    private readonly IPosParameterService PosParameterService;

    /// <summary>
    /// Only stores the dependencies; no table is fetched until a property is read or a bulk loader
    /// runs.
    /// </summary>
    public CodeTableCacheService(IMediator mediator, IPosParameterService posParameterService)
    {
        Mediator = mediator;
        PosParameterService = posParameterService;
    }
    #endregion

    #region Private Fields

    /// <summary>
    /// Each field below stays null until its loader succeeds at least once, and the matching
    /// property treats null as not loaded and triggers the load.
    /// </summary>
    private TileSchemaDefinition? tileSchema;
    private List<ItemDto>? items;
    /// <summary>
    /// Built from items, keyed by Id, and replaced together with it, so both hold the same ItemDto
    /// objects.
    /// </summary>
    private Dictionary<string, ItemDto>? itemsMap;
    private Dictionary<string, VatItemDto>? vatItems;
    private Dictionary<string, ItemGroupDto>? itemGroups;
    private List<EANCodeDto>? eanCodes;
    /// <summary>
    /// A lookup, not a dictionary: several EAN rows with the same code stay grouped under that
    /// code.
    /// </summary>
    private ILookup<string, EANCodeDto>? eanCodesLookup;
    private List<EANCodeConfigDto>? eanCodeConfigurations;
    private List<PLUCodeDto>? pluCodes;
    private ILookup<string, PLUCodeDto>? pluCodesLookup;
    /// <summary>
    /// Keyed by the integer Prefix of each configuration and built in the same step as
    /// eanCodeConfigurations.
    /// </summary>
    private Dictionary<int, EANCodeConfigDto>? eanCodeConfigurationsLookup;
    private List<PaymentMethodDto>? paymentMethods;
    private Dictionary<string, PaymentMethodDto>? paymentMethodsDictionary;
    private List<CountryDto>? countries;
    private List<PriceSegmentDto>? priceSegments;
    private List<CashierDto>? cashiers;
    private Dictionary<string, CashierDto>? cashiersMap;
    private List<TextDto>? texts;
    private List<WarehouseDto>? warehouses;
    private ILookup<string, WarehouseDto>? warehousesLookup;
    private List<ShopDto>? shops;
    private List<AccountingBookGroupDto>? accountingBookGroups;
    private List<CostCenterDto>? costCenters;
    private List<CostUnitDto>? costUnits;
    private List<ClerkDto>? clerks;
    private List<AnalyticDto>? analytics;
    private List<LegalPersonDto>? legalPersons;
    private List<LegalPersonDiscountGroupDto>? legalPersonDiscountGroups;
    private List<PaymentMethodTypeDto>? paymentMethodTypes;
    private List<LegalPersonTypeDto>? legalPersonTypes;
    /// <summary>
    /// A bool cannot use null to mean not loaded, so this flag records whether AskDraftName has
    /// already attempted its load.
    /// </summary>
    private bool askDraftNameLoaded = false;
    private bool askDraftName;
    private List<OrderBookDto>? orderBooks;
    #endregion
    #region Public Properties

    public TileSchemaDefinition TileSchema
    {
        // Unlike the other getters, this one has no empty fallback. When neither the chosen schema
        // nor any other schema is found, the field stays null and is returned as it is, and every
        // read repeats the whole lookup.
        get
        {
            if (tileSchema == null)
                LoadTileSchema().GetAwaiter().GetResult();

            return tileSchema!;
        }
        private set => tileSchema = value;
    }
    public List<ItemDto> Items
    {
        get
        {
            // GetResult blocks the caller until the load finishes and rethrows any exception from
            // it unwrapped. If the reply fails, items stays null, so the next read sends the query
            // again.
            if (items == null)
                LoadAllItems().GetAwaiter().GetResult();

            // After a failed load the caller gets a new empty list, which is not stored.
            return items ?? [];
        }
        private set => items = value;
    }
    public Dictionary<string, ItemDto> ItemsMap
    {
        get
        {
            // Uses the same loader as Items, so reading either property fills both.
            if (itemsMap == null)
                LoadAllItems().GetAwaiter().GetResult();

            return itemsMap ?? [];
        }
        private set => itemsMap = value;
    }
    public Dictionary<string, VatItemDto> VatItems
    {
        get
        {
            if (vatItems == null)
                LoadAllVatItems().GetAwaiter().GetResult();

            return vatItems ?? [];
        }
        private set => vatItems = value;
    }
    public Dictionary<string, ItemGroupDto> ItemGroups
    {
        get
        {
            if (itemGroups == null)
                LoadAllItemGroups().GetAwaiter().GetResult();

            return itemGroups ?? [];
        }
        private set => itemGroups = value;
    }
    public List<EANCodeDto> EANCodes
    {
        get
        {
            if (eanCodes == null)
                LoadEanCodes().GetAwaiter().GetResult();

            return eanCodes ?? [];
        }
        private set => eanCodes = value;
    }
    public ILookup<string, EANCodeDto> EANCodesLookup
    {
        get
        {
            if (eanCodesLookup == null)
                LoadEanCodes().GetAwaiter().GetResult();

            // The empty lookup returned after a failed load answers any key with an empty sequence
            // instead of throwing.
            return eanCodesLookup ?? Enumerable.Empty<EANCodeDto>().ToLookup(f => f.EANCode);
        }
        private set => eanCodesLookup = value;
    }
    public List<EANCodeConfigDto> EANCodeConfigurations
    {
        get
        {
            if (eanCodeConfigurations == null)
                LoadEanCodeConfigs().GetAwaiter().GetResult();

            return eanCodeConfigurations ?? [];
        }
        private set => eanCodeConfigurations = value;
    }
    public List<PLUCodeDto> PLUCodes
    {
        get
        {
            if (pluCodes == null)
                LoadPLUCodes().GetAwaiter().GetResult();

            return pluCodes ?? [];
        }
        private set => pluCodes = value;
    }
    public ILookup<string, PLUCodeDto> PLUCodesLookup
    {
        get
        {
            // Tests pluCodes rather than pluCodesLookup; LoadPLUCodes assigns both in the same
            // branch, so the check has the same outcome.
            if (pluCodes == null)
                LoadPLUCodes().GetAwaiter().GetResult();

            return pluCodesLookup ?? Enumerable.Empty<PLUCodeDto>().ToLookup(f => f.PLUCode);
        }
        private set => pluCodesLookup = value;
    }
    public Dictionary<int, EANCodeConfigDto> EANCodeConfigurationsLookup
    {
        get
        {
            // Shares LoadEanCodeConfigs with EANCodeConfigurations, so one load fills both.
            if (eanCodeConfigurationsLookup == null)
                LoadEanCodeConfigs().GetAwaiter().GetResult();

            return eanCodeConfigurationsLookup ?? [];
        }
        private set => eanCodeConfigurationsLookup = value;
    }
    public List<PaymentMethodDto> PaymentMethods
    {
        get
        {
            if (paymentMethods == null)
                LoadPaymentMethods().GetAwaiter().GetResult();

            return paymentMethods ?? [];
        }
        private set => paymentMethods = value;
    }
    public Dictionary<string, PaymentMethodDto> PaymentMethodsDictionary
    {
        get
        {
            // Filled by LoadPaymentMethods together with PaymentMethods.
            if (paymentMethodsDictionary == null)
                LoadPaymentMethods().GetAwaiter().GetResult();

            return paymentMethodsDictionary ?? [];
        }
        private set => paymentMethodsDictionary = value;
    }
    public List<CountryDto> Countries
    {
        get
        {
            if (countries == null)
                LoadCountries().GetAwaiter().GetResult();

            return countries ?? [];
        }
        private set => countries = value;
    }
    public List<PriceSegmentDto> PriceSegments
    {
        get
        {
            if (priceSegments == null)
                LoadPriceSegments().GetAwaiter().GetResult();

            return priceSegments ?? [];
        }
        private set => priceSegments = value;
    }
    public List<CashierDto> Cashiers
    {
        get
        {
            if (cashiers == null)
                LoadCashiers().GetAwaiter().GetResult();

            return cashiers ?? [];
        }
        private set => cashiers = value;
    }
    public Dictionary<string, CashierDto> CashiersMap
    {
        get
        {
            // Shares LoadCashiers with Cashiers.
            if (cashiersMap == null)
                LoadCashiers().GetAwaiter().GetResult();

            return cashiersMap ?? [];
        }
        private set => cashiersMap = value;
    }
    public List<TextDto> Texts
    {
        get
        {
            if (texts == null)
                LoadTexts().GetAwaiter().GetResult();

            return texts ?? [];
        }
        private set => texts = value;
    }
    public List<WarehouseDto> Warehouses
    {
        get
        {
            if (warehouses == null)
                LoadWarehouses().GetAwaiter().GetResult();

            return warehouses ?? [];
        }
        private set => warehouses = value;
    }
    public ILookup<string, WarehouseDto> WarehousesLookup
    {
        get
        {
            // Grouped by warehouse Name and filled together with Warehouses by LoadWarehouses.
            if (warehousesLookup == null)
                LoadWarehouses().GetAwaiter().GetResult();

            return warehousesLookup ?? Enumerable.Empty<WarehouseDto>().ToLookup(f => f.Name);
        }
        private set => warehousesLookup = value;
    }
    public List<ShopDto> Shops
    {
        get
        {
            if (shops == null)
                LoadShops().GetAwaiter().GetResult();

            return shops ?? [];
        }
        private set => shops = value;
    }
    public List<AccountingBookGroupDto> AccountingBookGroups
    {
        get
        {
            if (accountingBookGroups == null)
                LoadAccountingBookGroups().GetAwaiter().GetResult();

            return accountingBookGroups ?? [];
        }
        private set => accountingBookGroups = value;
    }
    public List<CostCenterDto> CostCenters
    {
        get
        {
            if (costCenters == null)
                LoadCostCenters().GetAwaiter().GetResult();

            return costCenters ?? [];
        }
        private set => costCenters = value;
    }
    public List<CostUnitDto> CostUnits
    {
        get
        {
            if (costUnits == null)
                LoadCostUnits().GetAwaiter().GetResult();

            return costUnits ?? [];
        }
        private set => costUnits = value;
    }
    public List<ClerkDto> Clerks
    {
        get
        {
            if (clerks == null)
                LoadClerks().GetAwaiter().GetResult();

            return clerks ?? [];
        }
        private set => clerks = value;
    }
    public List<AnalyticDto> Analytics
    {
        get
        {
            if (analytics == null)
                LoadAnalytics().GetAwaiter().GetResult();

            return analytics ?? [];
        }
        private set => analytics = value;
    }
    public List<LegalPersonDto> LegalPersons
    {
        get
        {
            if (legalPersons == null)
                LoadLegalPersons().GetAwaiter().GetResult();

            return legalPersons ?? [];
        }
        private set => legalPersons = value;
    }
    public List<LegalPersonDiscountGroupDto> LegalPersonDiscountGroups
    {
        get
        {
            if (legalPersonDiscountGroups == null)
                LoadLegalPersonDiscountGroups().GetAwaiter().GetResult();

            return legalPersonDiscountGroups ?? [];
        }
        private set => legalPersonDiscountGroups = value;
    }
    public List<PaymentMethodTypeDto> PaymentMethodTypes
    {
        get
        {
            if (paymentMethodTypes == null)
                LoadPaymentMethodTypes().GetAwaiter().GetResult();

            return paymentMethodTypes ?? [];
        }
        private set => paymentMethodTypes = value;
    }
    public List<LegalPersonTypeDto> LegalPersonTypes
    {
        get
        {
            if (legalPersonTypes == null)
                LoadLegalPersonTypes().GetAwaiter().GetResult();

            return legalPersonTypes ?? [];
        }
        private set => legalPersonTypes = value;
    }
    public bool AskDraftName
    {
        get
        {
            // The flag is set before loading, so this getter runs the parameter query at most
            // once, even when the parameter is missing or unparsable or the load throws;
            // askDraftName then keeps its default of false. LoadCodeTables and RefreshAllAsync
            // call LoadParameters without setting the flag, so the first read after them still
            // queries once more.
            if (!askDraftNameLoaded)
            {
                askDraftNameLoaded = true;
                LoadParameters().GetAwaiter().GetResult();
            }
            return askDraftName;
        }
        private set => askDraftName = value;
    }
    public List<OrderBookDto> OrderBooks
    {
        get
        {
            if (orderBooks == null)
                LoadOrderBooks().GetAwaiter().GetResult();

            return orderBooks ?? [];
        }
        private set => orderBooks = value;
    }
    /// <summary>
    /// Starts only a subset of loaders, all running at once, and waits for all of them; a loader's
    /// failure is swallowed. Tables left out here load lazily on first access or through
    /// RefreshAllAsync.
    /// </summary>
    public async Task WarmUpAsync()
    {
        // Calling each loader here starts it at once; the list only collects the running tasks,
        // which write this instance's fields while they run.
        var tasks = new List<Task>
        {
            LoadTileSchema(),
            LoadAllItems(),
            LoadAllVatItems(),
            LoadPaymentMethods(),
            LoadCountries(),
            LoadShops(),
            LoadAccountingBookGroups(),
            LoadCostCenters(),
            LoadCostUnits(),
            LoadClerks(),
            LoadAnalytics(),
            LoadWarehouses()
        };

        try
        {
            // Task.WhenAll waits for every task even when one faults, so tables whose loaders
            // finished are already stored before the empty catch discards the exception.
            await Task.WhenAll(tasks);
        }
        catch { }
    }
    #endregion
    #region Public Methods
    /// <summary>
    /// Awaits a fixed set of loaders one after another in this order. Tables it does not load, such
    /// as warehouses, shops, clerks and order books, are left to their properties. Loader results
    /// are ignored, and true is returned unless a loader throws.
    /// </summary>
    public async Task<bool> LoadCodeTables()
    {
        await LoadCashiers();
        await LoadTileSchema();
        await LoadParameters();
        await LoadAllVatItems();
        await LoadAllItemGroups();
        await LoadAllItems();
        await LoadEanCodes();
        await LoadEanCodeConfigs();
        await LoadPLUCodes();
        await LoadPaymentMethods();
        await LoadCountries();
        await LoadPriceSegments();
        await LoadLegalPersonDiscountGroups();
        await LoadTexts();
        return true;
    }
    /// <summary>
    /// Runs all twenty-five loaders in order, awaiting each before starting the next. A loader that
    /// returns false does not stop the rest, but an exception stops them and propagates. Among
    /// these loaders only LoadTileSchema can return false, so a false result means no tile schema
    /// was found.
    /// </summary>
    public async Task<bool> RefreshAllAsync()
    {
        // The method groups convert to Func<Task<bool>>, so nothing runs until the loop invokes
        // each delegate.
        var refreshActions = new List<Func<Task<bool>>>
        {
            LoadCashiers,
            LoadTileSchema,
            LoadParameters,
            LoadAllVatItems,
            LoadAllItemGroups,
            LoadAllItems,
            LoadEanCodes,
            LoadEanCodeConfigs,
            LoadPLUCodes,
            LoadPaymentMethods,
            LoadCountries,
            LoadPriceSegments,
            LoadLegalPersonDiscountGroups,
            LoadTexts,
            LoadWarehouses,
            LoadShops,
            LoadAccountingBookGroups,
            LoadCostCenters,
            LoadCostUnits,
            LoadClerks,
            LoadAnalytics,
            LoadLegalPersons,
            LoadPaymentMethodTypes,
            LoadLegalPersonTypes,
            LoadOrderBooks
        };

        bool succeeded = true;

        foreach (var refreshAction in refreshActions)
        {
            if (!await refreshAction())
                succeeded = false;
        }

        return succeeded;
    }
    #endregion
    #region Generic Cache Methods
    private async Task<bool> LoadCashiers()
    {
        var query = new GetCashiersQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            cashiers = result.Data.ToList();
            // Keyed by Id; ToDictionary throws on a duplicate Id, and cashiers has already been
            // replaced by then.
            cashiersMap = result.Data.ToDictionary(f => f.Id);
        }

        // Returns true even when the reply failed, as every loader except LoadTileSchema does.
        return true;
    }
    private async Task<bool> LoadTileSchema()
    {
        // Cleared first, so a TileSchema read during this load starts a load of its own, and a
        // failed fallback leaves no schema rather than the old one.
        tileSchema = null;
        // Can be an empty string when neither parameter has a value; it is still sent as the query
        // Id.
        var usedButtonSchemaId = await GetButtonSchemaId();
        var query = new GetTileSchemaQuery
        {
            Id = usedButtonSchemaId
        };

        var tileSchemaResult = await Mediator.Send(query);

        // A null reply or missing Data falls back to fetching every schema and using the first one
        // in the order returned.
        if (tileSchemaResult?.Data == null)
        {
            var noSchemaFoundQuery = await Mediator.Send(new GetTileSchemasQuery());

            if (noSchemaFoundQuery == null)
                return false;

            var schemas = noSchemaFoundQuery.Data;

            if (schemas == null || schemas.Count == 0)
                return false;

            tileSchema = schemas.First().Definition;
            return true;
        }

        tileSchema = tileSchemaResult.Data.Definition;

        return true;
    }
    /// <summary>
    /// Reloads only the schema; like LoadTileSchema, it clears the current one first.
    /// </summary>
    public Task<bool> RefreshTileSchema()
    {
        return LoadTileSchema();
    }
    private async Task<string> GetButtonSchemaId()
    {
        var buttonSchemaId = await PosParameterService.GetParameter("ButtonSchema");

        // An empty value and "-1" are both treated as no choice, which moves on to
        // DefaultButtonSchema.
        if (!string.IsNullOrEmpty(buttonSchemaId) && !buttonSchemaId.Equals("-1"))
            return buttonSchemaId;

        var headerQuery = new GetParameterQuery { Name = "DefaultButtonSchema" };

        var headerData = await Mediator.Send(headerQuery);

        // Empty when the reply, its Data or its Value is null.
        return headerData?.Data?.Value ?? string.Empty;
    }
    private async Task<bool> LoadParameters()
    {
        var headerQuery = new GetParameterQuery { Name = "AskDraftName" };

        var headerData = await Mediator.Send(headerQuery);

        // bool.TryParse accepts "true" or "false" in any case, and any other value leaves
        // AskDraftName unchanged. The assignment goes through the private setter to askDraftName
        // and does not touch askDraftNameLoaded.
        if (headerData != null && headerData.Data != null && bool.TryParse(headerData.Data.Value.ToLower(), out bool value))
            AskDraftName = value;

        return true;
    }
    private async Task<bool> LoadAllItems()
    {
        var query = new GetItemsQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            items = result.Data.ToList();
            // The map is built through the Items getter, which now returns the list just assigned,
            // so the map and the list hold the same objects. A duplicate Id makes ToDictionary
            // throw after items has already been replaced.
            itemsMap = Items.ToDictionary(k => k.Id);
        }

        return true;
    }
    private async Task<bool> LoadEanCodes()
    {
        var query = new GetEANCodesQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            eanCodes = result.Data.ToList();
            // ToLookup keeps rows with the same EANCode together, so a code matched by several
            // rows yields all of them.
            eanCodesLookup = result.Data.ToLookup(f => f.EANCode);
        }

        return true;
    }
    private async Task<bool> LoadEanCodeConfigs()
    {
        var query = new GetEANCodeConfigsQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            eanCodeConfigurations = result.Data.ToList();
            // Prefix must be unique; ToDictionary throws on a duplicate.
            eanCodeConfigurationsLookup = result.Data.ToDictionary(f => f.Prefix);
        }

        return true;
    }    
    private async Task<bool> LoadPLUCodes()
    {
        var query = new GetPLUCodesQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            pluCodes = result.Data.ToList();
            // Grouped by PLUCode in the same way as the EAN lookup, so repeated codes are kept.
            pluCodesLookup = result.Data.ToLookup(f => f.PLUCode);
        }

        return true;
    }    
    private async Task<bool> LoadPaymentMethods()
    {
        var query = new GetPaymentMethodQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            paymentMethods = result.Data.ToList();
            // Built from the list just stored, keyed by Id.
            paymentMethodsDictionary = paymentMethods.ToDictionary(d => d.Id);
        }
        
        return true;
    }
    private async Task<bool> LoadCountries()
    {
        var query = new GetCountriesQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            countries = result.Data.ToList();
        }

        return true;
    }
    private async Task<bool> LoadPriceSegments()
    {
        // The rows are gathered into a new list that replaces the cached one only once the stream
        // has ended, so a failed query keeps the previous list and callers enumerating it are not
        // disturbed.
        List<PriceSegmentDto> loaded = [];

        var query = new GetPriceSegmentsQuery();
        var result = await Mediator.Send(query);

        await foreach (var function in result)
        {
            loaded.Add(function);
        }

        priceSegments = loaded;
        return true;
    }
    private async Task<bool> LoadAllVatItems()
    {
        var query = new GetVatItemsQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            // Keyed by Id; the loop below then reorders each item's rates on the stored objects.
            vatItems = result.Data.ToDictionary(k => k.Id);

            foreach (var vatItem in VatItems.Values)
            {
                // Sorts newest start first: a rate that starts later comes before one that starts
                // earlier, so the first element is the rate with the latest StartDate. The
                // collection expression builds a new list and assigns it back to VatRates.
                vatItem.VatRates = [.. vatItem.VatRates.OrderByDescending(o => o.StartDate)];
            }
        }

        return true;
    }
    private async Task<bool> LoadAllItemGroups()
    {
        var query = new GetItemGroupsQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            itemGroups = [];
            foreach (var itemgroup in result.Data)
            {
                // Add throws on a duplicate Id instead of overwriting the earlier group.
                itemGroups.Add(itemgroup.Id, itemgroup);
            }
        }

        return true;
    }
    private async Task<bool> LoadTexts()
    {
        var query = new GetTextsQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            texts = result.Data.ToList();
        }

        return true;
    }
    private async Task<bool> LoadWarehouses()
    {
        var query = new GetLocalWarehousesQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            warehouses = result.Data.ToList();
            // Queries local warehouses only; the lookup groups them by Name, keeping several
            // warehouses that share a name.
            warehousesLookup = result.Data.ToLookup(f => f.Name);
        }

        return true;
    }
    /// <summary>
    /// Loaders from here on store only a list, with no derived map.
    /// </summary>
    private async Task<bool> LoadShops()
    {
        var query = new GetShopsQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            shops = result.Data.ToList();
        }

        return true;
    }
    private async Task<bool> LoadAccountingBookGroups()
    {
        var query = new GetAccountingBookGroupsQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            accountingBookGroups = result.Data.ToList();
        }

        return true;
    }
    private async Task<bool> LoadCostCenters()
    {
        var query = new GetCostCentersQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            costCenters = result.Data.ToList();
        }

        return true;
    }
    private async Task<bool> LoadCostUnits()
    {
        var query = new GetCostUnitsQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            costUnits = result.Data.ToList();
        }

        return true;
    }
    private async Task<bool> LoadClerks()
    {
        var query = new GetClerksQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            clerks = result.Data.ToList();
        }

        return true;
    }
    private async Task<bool> LoadAnalytics()
    {
        var query = new GetAnalyticsQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            analytics = result.Data.ToList();
        }

        return true;
    }
    /// <summary>
    /// Called only by RefreshAllAsync and the LegalPersons getter.
    /// </summary>
    private async Task<bool> LoadLegalPersons()
    {
        var query = new GetLegalPersonsQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            legalPersons = result.Data.ToList();
        }

        return true;
    }    
    private async Task<bool> LoadLegalPersonDiscountGroups()
    {
        var query = new GetLegalPersonDiscountGroupsQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            legalPersonDiscountGroups = result.Data.ToList();
        }

        return true;
    }    
    /// <summary>
    /// Called only by RefreshAllAsync and the PaymentMethodTypes getter.
    /// </summary>
    private async Task<bool> LoadPaymentMethodTypes()
    {
        var query = new GetPaymentMethodTypesQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            paymentMethodTypes = result.Data.ToList();
        }

        return true;
    }
    /// <summary>
    /// Called only by RefreshAllAsync and the LegalPersonTypes getter.
    /// </summary>
    private async Task<bool> LoadLegalPersonTypes()
    {
        var query = new GetLegalPersonTypesQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            legalPersonTypes = result.Data.ToList();
        }

        return true;
    }

    /// <summary>
    /// Called only by RefreshAllAsync and the OrderBooks getter.
    /// </summary>
    private async Task<bool> LoadOrderBooks()
    {
        var query = new GetOrderBooksQuery();
        var result = await Mediator.Send(query);
        if (result != null && result.Succeeded && result.Data != null)
        {
            orderBooks = result.Data.ToList();
        }

        return true;
    }
    #endregion
}
