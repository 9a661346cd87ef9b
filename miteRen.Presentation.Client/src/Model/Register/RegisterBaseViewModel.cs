/*
 * Holds the shared logic of a point-of-sale register view model that edits one document with head
 * type T and item lines TItem, shown through a header view model H. Derived classes supply
 * document storage, item editing, drafts and scanning through the abstract members. The
 * constructor stores the injected services and reads country and currency from the loaded common
 * parameters. It also sets up a 200 ms throttle, so a burst of change requests raises
 * OnDocumentItemsChanged only once. Mediator queries fill customer fields on Document from a legal
 * person, read inventory remotely with a local fallback when there is no internet access, and pick
 * default print reports from the report models. View-edit mode is switched through admin dialogs
 * that refresh the navigation components or save the layout, and Dispose ends the throttle
 * subscription.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common;
using miteRen.Common.Collections;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;
using miteRen.Common.Models.Actions;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Features.RPC.Item.Queries;
using miteRen.Core.Application.Client.Features.RPC.LegalPerson.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Core.Domain.Client.Exceptions;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Services.Page;
using miteRen.Presentation.Client.Shared.Components;
using miteRen.Presentation.Client.Shared.Components.Invoice;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using miteRen.Presentation.Client.Shared.Components.Register;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Text;
using miteRen.Common.DTOs;
using miteRen.Common.Extensions;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Inventory;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Presentation.Client.Shared.Components.Print;
using Microsoft.Identity.Client;

namespace miteRen.Presentation.Client.Model.Register
{
    /// <summary>
    /// Base for register view models, where T is the document head, TItem its line type and H the
    /// header view model bound to T. Derived classes own the document, its item collections and all
    /// item, draft and scanner operations. This class holds the injected services and the work
    /// those operations share: legal-person filling, inventory checks, default report selection and
    /// view-edit handling.
    /// </summary>
    public abstract class RegisterBaseViewModel<T, TItem, H> : RegisterStateViewModel, IDisposable
        where T : DocumentHeadDto
        where TItem : DocumentItemDto
        where H : RegisterHeaderViewModel<T>
    {

        /// <summary>
        /// Subscription created in the constructor that turns throttled change requests into
        /// OnDocumentItemsChanged; Dispose releases it, so no event is raised after that.
        /// </summary>
        protected IDisposable _subscription;


        protected const int MaxQuantity = 100000;

        /// <summary>
        /// Pushing any value here asks for an OnDocumentItemsChanged event, and the bool itself is
        /// ignored. Because of the throttle, several pushes within 200 ms give only one event,
        /// raised after the last push.
        /// </summary>
        protected readonly ISubject<bool> _changeRequests = new Subject<bool>();

        public IPosAppContext PosContext { get; init; } = null!;
        public ICodeTableCacheService CodeTableCacheService { get; init; }
        public IRegisterLoginService LoginService { get; init; } = null!;
        public CommonLocalizer CommonLoc { get; init; } = null!;
        public IMediator Mediator { get; init; } = null!;
        public IPricelistService PricelistService { get; init; }
        public IPosParameterService PosParameterService { get; init; }
        public IParameterService ParameterService { get; init; }
        public ICommonParametersLoader ParameterLoader { get; init; }
        public IPosDialogService PosDialogService { get; init; }
        public IMapper Mapper { get; init; } = null!;
        public NavigationManager NavigationManager { get; init; }
        public IJSRuntime JSInvoker { get; init; } = null!;
        public ILogger Logger { get; init; }
        public EnumLocalizer EnumLoc { get; init; }
        public IPosPrintService PrintService { get; init; } = null!;
        public RegisterLayoutService LayoutService { get; init; } = null!;
        public bool AskDraftName { get; set; }

        public miteRen.Common.Enumerations.Country Country { get; set; }

        public int AfterItemAddedClicks { get; set; } = 0;

        private bool _afterItemAddedState = false;
        /// <summary>
        /// Setting this to true also resets AfterItemAddedClicks to zero; setting it to false
        /// leaves the counter as it is.
        /// </summary>
        public bool AfterItemAddedState
        {
            get => _afterItemAddedState;
            set
            {
                if (value)
                {
                    AfterItemAddedClicks = 0;
                }
                _afterItemAddedState = value;

            }
        }
        /// <summary>
        /// Result of the last whole-document inventory check; CheckCurrentDocumentInventory sets it
        /// each time it runs.
        /// </summary>
        public bool InventoryOk { get; set; } = true;
        public bool IncreaseSameItemQuantity { get; set; }

        /// <summary>
        /// This is the main current Document
        /// </summary>
        public abstract T Document { get; set; }

        /// <summary>
        /// This is the last finished Document - issued Invoice or closed unused draft invoice
        /// </summary>
        public abstract T LastFinishedDocument { get; set; }

        /// <summary>
        /// this property is responsibile for the left panel of the last register component where we see the last issued invoice, and is not present in mobile
        /// </summary>
        public virtual bool ShowLastFinishedDocumentPanel { get; set; }



        /// <summary>
        /// List of document (invoice / delivery note) items
        /// </summary>
        public abstract List<TItem> DocumentItemList { get; }

        /// <summary>
        /// This is the full item list but it should be cut for certain documents when displayed
        /// </summary>
        public abstract RangeObservableCollection<TItem> DisplayedDocumentItems { get; set; }

        /// <summary>
        /// Can be set only from this class or from derived classes.
        /// </summary>
        public TItem CompoundItem { get; protected set; }

        /// <summary>
        /// True while a compound item is open for editing; the register header's toolbar overflow
        /// carries it.
        /// </summary>
        public bool OpenCompoundEditModel => RegisterStateViewModel.IsCompoundEdit;

        /// <summary>
        /// Event, that triggers everytime a document item is added, removed or changed
        /// </summary>
        public event EventHandler OnDocumentItemsChanged;

        /// <summary>
        /// Info about the last document item (used in online invoice)
        /// </summary>
        public abstract event EventHandler<RegisterBaseViewModel<T, TItem, H>> OnDocumentItemChanged;

        public abstract event EventHandler<TItem> OnScrollToItem;

        public abstract event EventHandler OnNewDocumentInitialized;

        public bool DrawerEnabled { get; set; }


        /// <summary>
        /// State that GoToCompoundState moves to, except when the register is in the delivery-note
        /// payment options state.
        /// </summary>
        public abstract RegisterInvoiceState CompoundState { get; }

        /// <summary>
        /// Decides which default report ids LoadBaseParameters fills: invoice, delivery note or
        /// none.
        /// </summary>
        public abstract ReportType ReportType { get; }

        /// <summary>
        /// Default symbol until the constructor overwrites it with the currency from the common
        /// parameters.
        /// </summary>
        public string Currency { get; set; } = "€";

        /// <summary>
        /// Name of the current POS device, wrapped in the localized register text when the
        /// parameter loader asks for it. Reading it throws through CurrentPosDevice when no device
        /// is set.
        /// </summary>
        public string RegisterCaption
        {
            get
            {
                if (ParameterLoader.ShowRegisterTextBeforeName)
                {
                    return Loc.GetDeviceRegistrationRegisterShort(CurrentPosDevice.PosDeviceName);
                }
                return CurrentPosDevice.PosDeviceName;
            }
        }

        public int SummaryNumberOfDecimals { get; set; } = 2;

        /// <summary>
        /// This is the main header that acceepts and prints customer and other payment information
        /// (T is main document dto)
        /// </summary>
        public abstract H HeaderViewModel { get; set; }

        public abstract RegisterHeader<T, TItem, H> RegisterHeader { get; set; }

        public LegalPersonSearch LegalPersonSearch { get; set; }


        /// <summary>
        /// Register navigation Component where we have choose what we want to do with the document we said: issue, save as a draft, etc..
        /// </summary>
        public RegisterNavigationContainer RegisterNavigationContainer { get; set; }

        /// <summary>
        /// Register navigation Component where we have choose what we want to do with the document we said: issue, save as a draft, etc..
        /// </summary>
        public RegisterPortraitNavigationContainer RegisterPortraitNavigationContainer { get; set; }


        /// <summary>
        /// A print container where we have the document rendered before printing it
        /// </summary>
        public PrintContainer? PrintContainer
        {
            // Uses the print container of RegisterNavigationContainer when that exists and has
            // one, else that of RegisterPortraitNavigationContainer; null when neither gives one.
            get => RegisterNavigationContainer?.PrintCont ?? RegisterPortraitNavigationContainer?.PrintCont;
        }

        /// <summary>Document items component used in the left panel or in mobile mode</summary>
        public DocumentItems DocumentItems { get; set; }

        /// <summary>
        /// Throws InvalidOperationException when the parameter loader has not loaded the common
        /// parameters. The constructor reads this, so the parameters must be loaded before this
        /// view model is built.
        /// </summary>
        private miteRen.Common.Models.CommonParamModel CommonParameters
        {
            get => ParameterLoader.CommonParameters
                   ?? throw new InvalidOperationException("CommonParameters must be loaded before using RegisterInvoiceViewModel.");

        }

        /// <summary>
        /// Throws a UserFriendlyException with a localized message when there is no POS context or
        /// it has no current device.
        /// </summary>
        private miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs.PosDeviceConfigurationItemDto CurrentPosDevice
        {
            get
            {
                return PosContext?.CurrentPosDevice ?? throw new UserFriendlyException("PosContext.CurrentPosDevice does not exist!", Loc.GetExceptionNoContext());
            }
        }



        /// <summary>
        /// All services go into init-only properties; the dialog service, localizer, page service
        /// and logger are also handed to the base state view model.
        /// </summary>
        public RegisterBaseViewModel(
           IPosAppContext posContext,
           ICodeTableCacheService codeTableCacheService,
           IRegisterLoginService loginService,
           ClientLocalizer loc,
           CommonLocalizer commonLoc,
           IMediator mediator,
           IPricelistService pricelistService,
           IPosParameterService posParameterService,
           IParameterService parameterService,
           ICommonParametersLoader parameterLoader,
           IPosDialogService dialogs,
           ISDialogService dialogService,
            IMapper mapper,
           NavigationManager navigationManager,
           IJSRuntime jsInvoker,
           ILogger logger,
           IPageService pageService,
           EnumLocalizer enumLoc,
           IPosPrintService printService,
           RegisterLayoutService layoutService)
           : base(dialogService, loc, pageService, logger)
        {
            PosContext = posContext;
            CodeTableCacheService = codeTableCacheService;
            LoginService = loginService;
            CommonLoc = commonLoc;
            Mediator = mediator;
            PricelistService = pricelistService;
            PosParameterService = posParameterService;
            ParameterService = parameterService;
            ParameterLoader = parameterLoader;
            PosDialogService = dialogs;
            Mapper = mapper;
            NavigationManager = navigationManager;
            JSInvoker = jsInvoker;
            Logger = logger;
            EnumLoc = enumLoc;
            PrintService = printService;
            LayoutService = layoutService;

            // Reading CommonParameters here throws if the parameters have not been loaded yet.
            Country = CommonParameters.Country;
            Currency = CommonParameters.Currency;

            // Throttle emits only after 200 ms with no new request, so five quick changes raise
            // one event. The event is raised later through the Rx scheduler, not inside the call
            // that pushed the request.
            _subscription = _changeRequests
            .Throttle(TimeSpan.FromMilliseconds(200))
            .Subscribe(_ => RaiseOnDocumentItemsChangedEvent());
        }

        /// <summary>
        /// By default starts a fresh document through InitializeNewDocument with its default
        /// arguments. The emptyDraft flag is not used here, so only overrides give it a meaning.
        /// </summary>
        public virtual async Task OnInitializeDocument(bool emptyDraft = false)
        {
            await InitializeNewDocument();
        }

        /// <summary>
        /// Loads the drawer flag and the print report models, then fills any missing default report
        /// ids for the report type of this view model. Other report types only get DrawerEnabled.
        /// </summary>
        protected async Task LoadBaseParameters()
        {
            // load mandatory parameters

            Task<bool> drawerTask = IsDrawerEnabled();

            Task<List<PosReport>> reportModelTask = PrintService.GetReportModels();


            // Both requests run at the same time; reading Result afterwards does not block,
            // because WhenAll has already completed them.
            await Task.WhenAll(drawerTask, reportModelTask);
            DrawerEnabled = drawerTask.Result;

            if (ReportType == ReportType.Invoice)
            {
                // Only invoice report models take part in choosing the two invoice defaults.
                var posReports = reportModelTask.Result.Where(f => f.ReportType == ReportType.Invoice).ToList();

                // A roll-paper report is preferred for the default; without one, the first invoice
                // report is used. For example, models A4 and ROLLPAPER give the ROLLPAPER id. With
                // no invoice report at all, loading fails with a localized exception.
                if (string.IsNullOrEmpty(ParameterLoader.DefaultReports.DefaultInvoiceReport))
                {
                    if (posReports.Count > 0)
                    {
                        var posReport = posReports.FirstOrDefault(f => f.PaperType == PaperType.ROLLPAPER);
                        if (posReport != null)
                            ParameterLoader.DefaultReports.DefaultInvoiceReport = posReport.Id;
                        else
                            ParameterLoader.DefaultReports.DefaultInvoiceReport = posReports.First().Id;
                    }
                    else
                    {
                        throw new Exception(CommonLoc.GetExceptionNoReportError());
                    }
                }

                // Same choice for the A4 default: a report of A4 paper type is preferred,
                // otherwise the first invoice report is used. Both defaults can therefore end up
                // with the same report id.
                if (string.IsNullOrEmpty(ParameterLoader.DefaultReports.DefaultA4InvoiceReport))
                {
                    if (posReports.Count > 0)
                    {
                        var posReport = posReports.FirstOrDefault(f => f.PaperType == PaperType.A4);
                        if (posReport != null)
                            ParameterLoader.DefaultReports.DefaultA4InvoiceReport = posReport.Id;
                        else
                            ParameterLoader.DefaultReports.DefaultA4InvoiceReport = posReports.First().Id;
                    }
                    else
                    {
                        throw new Exception(CommonLoc.GetExceptionNoReportError());
                    }
                }


            }
            else if (CommonParameters.AllowDeliveryNotes && ReportType == ReportType.DeliveryNote)
            {
                if (string.IsNullOrEmpty(ParameterLoader.DefaultReports.DefaultDeliveryNoteReport))
                {
                    var posReports = reportModelTask.Result.Where(f => f.ReportType == ReportType.DeliveryNote).ToList();
                    if (posReports.Count > 0)
                    {
                        ParameterLoader.DefaultReports.DefaultDeliveryNoteReport = posReports.FirstOrDefault()?.Id;
                    }
                    else
                    {
                        throw new Exception(CommonLoc.GetExceptionNoDeliveryNoteReportError());
                    }
                }
            }
        }


        /// <summary>
        /// Copies the chosen legal person onto the customer fields of Document, where null data
        /// clears them to empty strings. It then lets the derived class store the person and,
        /// unless told otherwise, react to the change. Returns true unless OnLegalPersonChanged
        /// reports false.
        /// </summary>
        public async Task<bool> UpdateInvoiceLegalPerson(LegalPersonInfoDto data, LegalPersonSelectionType legalPersonSelectionType, bool onChangeTrigger = true)
        {
            // The selection type is stored as its integer value in CustomerTempId.
            Document.CustomerTempId = (int)legalPersonSelectionType;
            Document.CustomerId = data?.Id ?? "";
            Document.CustomerName = data?.Name ?? "";
            Document.CustomerAddress = data?.Address ?? "";
            Document.CustomerStreetNumber = data?.StreetNumber ?? "";
            Document.CustomerPost = data?.PostCode ?? "";
            Document.CustomerCity = data?.City ?? "";

            // The identification number wins over the VAT number as the source of a country code.
            var vatOrReg = data?.IdentificationNumber ?? "";
            if (string.IsNullOrEmpty(vatOrReg))
            {
                vatOrReg = data?.VatNumber ?? "";
            }
            var countryCode = "";
            // A number that parses as int maps to SI. Otherwise the first two characters are taken
            // as the code, so DE123456789 gives DE.
            if (!string.IsNullOrEmpty(vatOrReg) && int.TryParse(vatOrReg, out _))
                countryCode = "SI";
            else if (!string.IsNullOrEmpty(vatOrReg))
                countryCode = vatOrReg.Remove(2, vatOrReg.Length - 2);

            Document.CustomerCountry = data?.CountryCode ?? "";
            // The code taken from the number is looked up only when the legal person brings no
            // country or brings 0. A failed or empty lookup leaves CustomerCountry as the legal
            // person gave it.
            if (string.IsNullOrEmpty(Document.CustomerCountry) ||
                Document.CustomerCountry == "0")
            {
                if (!string.IsNullOrEmpty(countryCode))
                {
                    var res = await Mediator.Send(new GetCountryByAbbreviationQuery
                    {
                        Abbreviation = countryCode
                    });
                    if (res?.Succeeded == true)
                    {

                        if (res?.Data != null)
                        {
                            Document.CustomerCountry = res.Data.Code;
                        }
                    }
                }
            }

            Document.CustomerRegistrationNumber = data?.RegistrationNumber ?? "";
            Document.CustomerVAT = data?.VatNumber ?? "";
            Document.CustomerVATLiability = data?.VATLiability ?? default;
            Document.CustomerIBANNumber = data?.IBANNumber ?? "";
            Document.CustomerEMail = data?.EMail ?? "";
            Document.CustomerPhoneNumber = data?.PhoneNumber ?? "";
            Document.CustomerTypeId = data?.TypeId ?? "";
            Document.CustomerDiscount = data?.Discount;

            // Technical corrections change the customer fields of the document without passing the
            // person on to UpdateLegalPerson.
            if (!IsTechnicalCorrection)
            {
                await UpdateLegalPerson(data, legalPersonSelectionType);
            }
            // Callers pass false to set the fields without running OnLegalPersonChanged; the
            // method then returns true.
            if (onChangeTrigger)
            {
                return await OnLegalPersonChanged(data);
            }
            return true;
        }

        /// <summary>
        /// Called from UpdateInvoiceLegalPerson after the customer fields are filled, except during
        /// technical corrections.
        /// </summary>
        public abstract Task<bool> UpdateLegalPerson(LegalPersonInfoDto LegalPerson, LegalPersonSelectionType legalPersonSelectionType);

        /// <summary>
        /// Marks the ready-to-edit navigation states for re-rendering, then moves to the compound
        /// state, passing the item under the parameter name Item. From the delivery-note payment
        /// options state it goes to the general payment options state instead of CompoundState.
        /// </summary>
        public Task GoToCompoundState(TItem Item)
        {
            if (RegisterNavigationContainer?.RegisterNavigationReadyToEditState != null)
            {
                RegisterNavigationContainer.RegisterNavigationReadyToEditState.ShouldRerender = true;
            }

            if (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState != null)
            {
                RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.ShouldRerender = true;
            }

            var parameters = new Dictionary<string, object>();
            parameters.Add(nameof(Item), Item);
            if (RegisterState == RegisterInvoiceState.RegisterNavigationPaymentOptionsStateDeliveryNote)
            {
                return GoToState(RegisterInvoiceState.RegisterNavigationPaymentOptionsState, true, parameters);
            }
            else
            {
                return GoToState(CompoundState, true, parameters);
            }
        }

        public abstract void OnAdvancesDisplayed();

        /// <summary>
        /// Called by UpdateInvoiceLegalPerson when onChangeTrigger is true; its result becomes that
        /// method's result.
        /// </summary>
        public abstract Task<bool> OnLegalPersonChanged(LegalPersonSearchDto LegalPerson);

        /// <summary>
        /// Returns null for an unknown VAT id. Without a date, the first rate in the cached list is
        /// used. With a date, it takes the first rate in list order whose StartDate is not after
        /// that date, so the result depends on how the cache orders the rates.
        /// </summary>
        public decimal? GetVatRate(string vatId, DateTime? date = null)
        {
            if (!CodeTableCacheService.VatItems.TryGetValue(vatId, out var vatItem)) return null;

            if (date == null) return vatItem.VatRates.FirstOrDefault()?.Rate;

            else return vatItem.VatRates.FirstOrDefault(f => date >= f.StartDate)?.Rate;
        }

        /// <summary>
        /// Gets all document items of a type of TItem
        /// </summary>
        /// <returns>List of items of type TItem</returns>
        public abstract RangeObservableCollection<TItem> GetDocumentItems();

        /// <summary>
        /// Refreshes the inventory of one item and sets its QuantityOk flag, counting the
        /// quantities that other lines with the same item code already use. Nothing happens unless
        /// the on-add inventory check parameter is non-zero and the item type is A.
        /// </summary>
        public async Task CheckItemInventory(TItem item, CancellationToken cancellationToken = default)
        {
            // The item's own line is excluded by Id; for example, two other lines of 3 and 2 with
            // the same code give 5.
            var currentQuantityUsage =
                GetDocumentItems().Where(f => !f.Id.Equals(item.Id) && f.ItemCode.Equals(item.ItemCode))
                                  .Sum(s => s.Quantity) ?? 0;

            if ((ParameterLoader.CommonParameters?.InventoryCheckOnItemAdded ?? 0) != 0 && item.Type == "A")
            {
                var itemsCode = new List<string> { item.ItemCode };


                var request = new GetItemsInventoryQuery
                {
                    Ids = itemsCode,
                    WarehouseId = this.Document.WarehouseId
                };

                var localRequest = new GetLocalItemInventoryQuery
                {
                    Ids = itemsCode,
                    WarehouseId = this.Document.WarehouseId
                };

                // The remote query starts before the local one is awaited, so both run together;
                // the local result serves only as a fallback.
                var remoteTask = Mediator.Send(request, cancellationToken);

                var localResult = await Mediator.Send(localRequest, cancellationToken);

                decimal inventory = 0;
                try
                {
                    var result = await remoteTask;
                    if (result != null && result.Data != null)
                    {
                        List<ItemInventoryDto> inventories = new List<ItemInventoryDto>();

                        foreach (var items in result.Data.Inventories)
                        {
                            inventories.Add(items);
                        }
                        // Only a single inventory entry is used; no entries or several entries
                        // leave the inventory at 0.
                        if (inventories.Count == 1)
                        {
                            inventory = inventories.Select(s => s.Inventory).FirstOrDefault();
                        }
                    }

                    item.Inventory = inventory;
                    CheckInventory(item.Inventory);

                }
                catch (NoInternetAccessException)
                {
                    if (localResult != null && localResult.Data != null && localResult.Data.Count != 0)
                    {
                        inventory = localResult.Data.Select(s => s.InventoryQuantity ?? 0).FirstOrDefault();
                        item.Inventory = inventory;
                        CheckInventory(item.Inventory);
                    }
                }
            }


            // For example, with inventory 10 and other lines using 4, 6 remain. A quantity of 7
            // gets the configured check level, while 6 or less clears both the flag and the
            // warning.
            void CheckInventory(decimal? inventory)
            {
                decimal newInventory = (inventory ?? 0) - (currentQuantityUsage);
                // Items transferred wholly or partly to an invoice are judged only on whether the
                // other lines leave stock at zero or above, not on their own quantity.
                if (item.ConnectedDocumentType == ItemCopyDocumentType.PartiallyTransferredToInvoice
                    || item.ConnectedDocumentType == ItemCopyDocumentType.TransferredToInvoice)
                {
                    if (newInventory >= 0)
                    {
                        item.QuantityOk = ItemInventoryCheck.None;
                        item.QuantityWarned = false;
                    }
                    else
                    {
                        item.QuantityOk = (ItemInventoryCheck)(ParameterLoader.CommonParameters?.InventoryCheckOnItemAdded ?? 0);
                    }
                    return;
                }

                // Zero or negative quantities never trigger the check; a line of -2 passes even
                // with no stock.
                if (item.Quantity > newInventory && item.Quantity > 0)
                {
                    item.QuantityOk = (ItemInventoryCheck)(ParameterLoader.CommonParameters?.InventoryCheckOnItemAdded ?? 0);
                    return;
                }

                item.QuantityOk = ItemInventoryCheck.None;
                item.QuantityWarned = false;
            }

        }



        /// <summary>
        /// Checks the inventory for all items from the document
        /// </summary>
        public virtual async Task<bool> CheckCurrentDocumentInventory()
        {

            // Gathers inventory per item code for all lines of type A, from the remote query or,
            // without internet access, from the local store. It then compares that inventory with
            // the summed quantity per code.
            Dictionary<string, decimal> inventory = new Dictionary<string, decimal>();
            // Get remote inventory
            var query = new GetItemsInventoryQuery
            {
                Ids = DocumentItemList.Where(w => w.Type == "A").Select(s => s.ItemCode).ToList(),
                WarehouseId = this.Document.WarehouseId
            };

            var localQuery = new GetLocalItemInventoryQuery
            {
                Ids = DocumentItemList.Where(w => w.Type == "A").Select(s => s.ItemCode).ToList(),
                WarehouseId = this.Document.WarehouseId
            };


            // The local inventory is read before the remote call, so it is at hand if the remote
            // call fails for lack of internet access.
            var localResult = await Mediator.Send(localQuery);
            try
            {


                var result = await Mediator.Send(query);

                if (result != null && result.Data != null)
                {

                    foreach (var items in result.Data.Inventories)
                    {
                        // If the remote answer repeats an Id, the later value overwrites the
                        // earlier one.
                        if (inventory.ContainsKey(items.Id))
                        {
                            inventory[items.Id] = items.Inventory;
                        }
                        else
                        {
                            inventory.Add(items.Id, items.Inventory);
                        }
                    }
                }
            }
            catch (NoInternetAccessException)
            {
                if (localResult != null && localResult.Data != null && localResult.Data.Any())
                {
                    foreach (var items in localResult.Data)
                    {
                        inventory.Add(items.ItemCode, items.InventoryQuantity ?? 0);
                    }
                }

            }




            StringBuilder sb = new StringBuilder();


            bool res = true;
            // Lines are grouped by item code so that split lines are checked together. For
            // example, 3 and 2 units against 4 in stock fail with a total of 5. A code missing
            // from the inventory counts as 0 in stock.
            foreach (var item in DocumentItemList.Where(w => w.Type == "A")
                                                 .GroupBy(g => g.ItemCode)
                                                 .Select(s => new
                                                 {
                                                     Item = s.Key,
                                                     Quantity = s.Sum(sum => sum.Quantity),
                                                     Name = s.FirstOrDefault()?.Name
                                                 }))
            {
                inventory.TryGetValue(item.Item, out decimal iq);

                if (item.Quantity > iq && item.Quantity > 0)
                {
                    // Code and name are HTML-encoded because the text is shown as markup, and each
                    // entry ends with a line break.
                    sb.Append(Loc.GetInvoicesInvoiceInventoryItemInventory(System.Net.WebUtility.HtmlEncode("(" + item.Item + ")" + item.Name), item.Quantity.Value.ToString($"n{CommonParameters.QuantityNumberOfDecimals}"), iq.ToString($"n{CommonParameters.QuantityNumberOfDecimals}")));
                    sb.Append("<br />");
                    res = false;
                }
            }
            // Before the list goes into the message, everything from the last '<' onward is
            // removed, which drops the trailing line break.
            if (!res)
            {
                // InventoryCheck 2 or the Prevent level only informs the user and sets InventoryOk
                // to false. Otherwise a yes/no box is shown and InventoryOk becomes the negation
                // of the answer; no answer counts as false, which leaves InventoryOk true.
                if (CommonParameters.InventoryCheck == 2 || CommonParameters.InventoryCheckOnItemAdded == (int)ItemInventoryCheck.Prevent)
                {
                    InventoryOk = false;
                    await DialogService.ShowMessageBox(Loc.GetInvoicesInvoiceInventoryMessageTitle(), new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemsPrevent(sb.ToString().Remove(sb.ToString().LastIndexOf('<')))), "OK", null, null, o => { o.PreventSubmit = true; }, ok => { ok.Submit = true; ok.PreventSubmit = false; }, null, null, o => { o.EnterConfirms = true; });
                }
                else
                {
                    var confirm = await DialogService.ShowYesNoMessageBox(Loc.GetInvoicesInvoiceInventoryMessageTitle(), new MarkupString(Loc.GetInvoicesInvoiceInventoryMessageItemsWarn(sb.ToString().Remove(sb.ToString().LastIndexOf('<')))), o => { o.PreventSubmit = true; }, ok => { ok.Submit = true; ok.PreventSubmit = false; }, null, o => { o.EnterConfirms = true; });
                    InventoryOk = !confirm.GetValueOrDefault();
                }
            }
            else
                InventoryOk = true;

            // The result reflects only the stock comparison; the dialog answer changes InventoryOk
            // but not this value.
            return res;
        }


        /// <summary>
        /// Awaits the caller's confirmation callback first, when one is given, and then removes the
        /// item through the abstract overload.
        /// </summary>
        public virtual async Task RemoveItem(TItem item, Func<Task> onRemovalConfirmed)
        {
            if (onRemovalConfirmed != null)
            {
                await onRemovalConfirmed();
            }

            await RemoveItem(item);
        }

        /// <summary>
        /// Raise the <see cref="OnDocumentItemsChanged"/> event
        /// </summary>
        public void RaiseOnDocumentItemsChangedEvent()
        {
            // Raises the event directly and synchronously; requests pushed to _changeRequests
            // reach this method through the throttle.
            OnDocumentItemsChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Checks, if the document contains an item of type 'Complex' or 'Compound'
        /// </summary>
        /// <returns>TRUE / FALSE</returns>
        public async Task<bool> HasCompoundItems()
        {
            // Streams all compound items and returns true at the first one whose Id matches the
            // item code of a document line. A null result or no match gives false.
            var request = new GetCompoundItemsQuery();

            var result = await Mediator.Send(request);

            if (result is { Data: not null })
            {
                await foreach (var item in result.Data)
                {
                    foreach (var invItem in DocumentItemList)
                    {
                        if (invItem.ItemCode == item?.Id)
                        {
                            return true;
                        }
                    }
                }

            }

            return false;
        }

        /// <summary>
        /// A null person resets every customer field handled here to empty or default, GSM
        /// included. Otherwise all values are copied as they are, nulls included. CustomerTempId,
        /// customer type and discount are not touched.
        /// </summary>
        protected static void SetDocumentDtoLegalPerson(DocumentHeadDto document, LegalPersonSearchDto newLegalPerson)
        {
            if (newLegalPerson is null)
            {
                //Set the legal person to null
                document.CustomerId = string.Empty;
                document.CustomerName = string.Empty;
                document.CustomerAddress = string.Empty;
                document.CustomerStreetNumber = string.Empty;
                document.CustomerPost = string.Empty;
                document.CustomerCity = string.Empty;
                document.CustomerCountry = string.Empty;
                document.CustomerRegistrationNumber = string.Empty;
                document.CustomerVAT = string.Empty;
                document.CustomerVATLiability = default;
                document.CustomerIBANNumber = string.Empty;
                document.CustomerEMail = string.Empty;
                document.CustomerPhoneNumber = string.Empty;
                document.CustomerGSM = string.Empty;
            }
            else
            {
                document.CustomerId = newLegalPerson.Id;
                document.CustomerName = newLegalPerson.Name;
                document.CustomerAddress = newLegalPerson.Address;
                document.CustomerStreetNumber = newLegalPerson.StreetNumber;
                document.CustomerPost = newLegalPerson.PostCode;
                document.CustomerCity = newLegalPerson.City;
                document.CustomerCountry = newLegalPerson.CountryCode;
                document.CustomerRegistrationNumber = newLegalPerson.RegistrationNumber;
                document.CustomerVAT = newLegalPerson.VatNumber;
                document.CustomerVATLiability = newLegalPerson.VATLiability;
                document.CustomerIBANNumber = newLegalPerson.IBANNumber;
                document.CustomerEMail = newLegalPerson.EMail;
                document.CustomerPhoneNumber = newLegalPerson.PhoneNumber;
                document.CustomerGSM = newLegalPerson.GSM;
            }
        }

        public abstract Task ExecuteScannerQuery(ScannerResult scannerResult, string ShortcutKeyValue);

        public abstract Task SetSerialNumber(TItem InvoiceItem, bool UpdateItem = false);
        public abstract Task SetBatchNumber(TItem InvoiceItem, bool UpdateItem = false);

        /// <summary>
        /// Sets quantity for the specified item to a specified value
        /// </summary>
        /// <param name="refreshItems">Refreshes items in the register.</param>
        public abstract Task SetQuantity(TItem item, decimal quantity, bool refreshItems = false);

        /// <summary>
        /// Changes the quantity for specified item 
        /// </summary>
        /// <param name="item">Item for which to change the quantity</param>
        /// <param name="delta">Value by which to change the quantity</param>
        public abstract Task ChangeQuantity(TItem item, decimal delta);



        /// <summary>
        /// Returns an empty string unless cashier names in draft titles are enabled and the
        /// document has a cashier. A cached cashier with a name shows id and name, such as (5)
        /// Front desk; an unknown cashier or a blank name keeps the bare id. The leading &lt;br
        /// /&gt; puts the text on its own line in the markup title.
        /// </summary>
        protected string GetDraftCashierTitleLine(DocumentHeadDto document)
        {
            if (ParameterLoader?.CommonParameters?.ShowCashierInDraftTitle != true)
            {
                return string.Empty;
            }

            if (string.IsNullOrWhiteSpace(document.CashierId))
            {
                return string.Empty;
            }

            var cashierText = document.CashierId;
            if (CodeTableCacheService.CashiersMap.TryGetValue(document.CashierId, out var localCashier))
            {
                if (!string.IsNullOrWhiteSpace(localCashier.Name))
                {
                    cashierText = $"({localCashier.Id}) {localCashier.Name}";
                }
            }

            return $"<br />{cashierText}";
        }

        /// <summary>
        /// Removes a line; the overload taking a callback awaits that callback first and then calls
        /// this one.
        /// </summary>
        public abstract Task RemoveItem(TItem item);

        public abstract Task<List<T>> GetDraftDocuments();

        public abstract Task<bool> DiscardDraftDocument(string documentId, bool clearComponents = true, bool changeState = true);


        public abstract Task<bool> InitializeFromDraftDocument(string documentId, bool lastDraft = false, bool changeState = true, bool clearLastIssued = false, bool emptyDraft = false);
        /// <summary>
        /// Asks the page through JS interop, so a global function named isTextboxFocused must exist
        /// in the page scripts.
        /// </summary>
        public async ValueTask<bool> IsTextboxFocused()
        {
            return await JSInvoker.InvokeAsync<bool>("isTextboxFocused");
        }

        public abstract Task UpdateItem(TItem source, TItem dest, bool raiseOnInvoiceItemsChanged = true, CancellationToken cancellationToken = default);

        public abstract Task InitializeNewDocument(bool deleteExistingDraft = true, string draftName = null, bool changeState = true, bool afterDelete = false, bool checkConnectedDocuments = true);

        public abstract Task SetDiscount(TItem item, decimal discount, string FieldName = "DiscountPercent");

        /// <summary>
        /// Returns an empty list when legal-person scanning is off or the query fails. The scanned
        /// value is searched as a code, not as a name, and with UseVPI off.
        /// </summary>
        public async Task<List<LegalPersonSearchDto>?> GetLegalPersonByCode(string code)
        {
            if (CommonParameters.AllowLegalPersonScan)
            {

                var partners = new List<LegalPersonSearchDto>();
                var request = new GetLegalPersonByNameQuery()
                {
                    Name = code,
                    IsCode = true,
                    UseVPI = false,
                };


                var result = await Mediator.Send(request);

                if (result?.Succeeded == true && result.Data != null)
                {
                    foreach (var partner in result.Data)
                    {
                        partners.Add(partner);
                    }

                    return partners;
                }
            }
            return new List<LegalPersonSearchDto>();
        }

        /// <summary>
        /// Returns a completed task when no search component has been attached.
        /// </summary>
        public Task FocusLegalPersonSearch()
        {
            return LegalPersonSearch?.SetFocus() ?? Task.CompletedTask;
        }

        public abstract bool HasItems();

        public abstract Task RemoveLastItem();

        public abstract Task ShowItemDiscountDialog(TItem item = default, string FieldName = "DiscountPercent");

        public abstract Task ShowItemEditDialog(TItem item = default);

        public abstract Task ShowVoucherEditDialog(TItem item);

        public abstract Task UseVoucherRequest(ItemDto item);

        public abstract TItem GetLastDocumentItem();

        public abstract TItem GetFirstDocumentItem();

        public abstract Task<bool> RecalculateAllItems(CancellationToken cancellationToken = default);

        /// <summary>
        /// A missing result counts as no drawer support.
        /// </summary>
        private async Task<bool> IsDrawerEnabled()
        {
            var request = new GetDrawerSupportQuery();

            var result = await Mediator.Send(request);
            return result != null && result.Data;
        }
        /// <summary>
        /// Same JS interop pattern as IsTextboxFocused; the page must define a global HasDialogOpen
        /// function.
        /// </summary>
        public async ValueTask<bool> HasDialogOpen()
        {
            return await JSInvoker.InvokeAsync<bool>("HasDialogOpen");
        }
        /// <summary>
        /// True when view editing is allowed by parameter or edit mode is already on.
        /// </summary>
        public bool AllowViewEditing
        {
            get
            {
                return ParameterLoader.AllowViewEditing || ParameterLoader.IsViewEditMode;
            }
        }
        /// <summary>
        /// Outside edit mode, an admin authorization dialog turns edit mode on and refreshes the
        /// navigation states. Inside edit mode, a save dialog stores the layout and then ends the
        /// process. Returns false on cancel or on a failed save.
        /// </summary>
        public async Task<bool> SetViewEditing()
        {
            if (!ParameterLoader.IsViewEditMode)
            {
                var res = await DialogService.Show<AdminModeAuthorizationDialogContent>(Loc.GetAdminPanelDialogTitle(), (param) =>
                {

                }, (opt) =>
                {
                    opt.EnterConfirms = true;
                    opt.AddConfirmCancelButton();
                    opt.Width = "350px";
                }).Result;
                // Only the Other button counts as authorization; the dialog's Data, when present,
                // is returned as a bool.
                if (res?.BtnId?.ButtonId == SDialogButtonId.Other)
                {
                    // This toggles rather than sets, but this branch runs only when IsViewEditMode
                    // was false, so it always becomes true.
                    ParameterLoader.IsViewEditMode = !ParameterLoader.IsViewEditMode;
                    await this.RefreshNavigationStates();
                    if (res.Data != null)
                        return (bool)res.Data;
                    return false;
                }
                else
                {
                    res = null;
                }
            }
            else
            {
                var isSelfResult = await DialogService.Show<SaveViewDialogContent>(Loc.GetAdminPanelServiceModuleActionsViewEditModeTitle(), opt =>
                {
                    opt.AddPrimaryFooterButton(s =>
                    {
                        s.Name = "btnCompany";
                        s.ButtonId = SDialogButtonId.Other;
                        s.Text = Loc.GetAdminPanelServiceModuleActionsViewEditModeSaveCompany();
                    });
                    opt.AddCancelButton(s =>
                    {
                        s.Name = "btnDevice";
                        s.ButtonId = SDialogButtonId.Other;
                        s.Text = Loc.GetAdminPanelServiceModuleActionsViewEditModeSelf();
                    });

                }).Result;

                // The company button saves the view with scope 0 and the device button with
                // scope 1. Both are further footer buttons, which close the dialog as cancelled
                // with their button. A failed save returns false and keeps the app running.
                if (isSelfResult?.BtnId?.ButtonId == SDialogButtonId.Other)
                {
                    // Waits half a second after the dialog closes before the save starts.
                    await Task.Delay(500);
                    if (isSelfResult.BtnId?.Name?.Equals("btnCompany") == true)
                    {
                        var res = await LayoutService.SaveView(0);
                        if (!res)
                        {
                            return false;
                        }

                    }
                    else if (isSelfResult.BtnId?.Name?.Equals("btnDevice") == true)
                    {
                        var res = await LayoutService.SaveView(1);
                        if (!res)
                        {
                            return false;
                        }

                    }

                    // After a successful save, the process ends with exit code 0.
                    Environment.Exit(0);

                    return true;
                }
                else
                {
                    isSelfResult = null;
                }

            }
            return false;
        }
        /// <summary>
        /// Re-renders RegisterNavigationContainer and refreshes each navigation state it currently
        /// holds; without that container nothing happens.
        /// </summary>
        private async Task RefreshNavigationStates()
        {
            if (RegisterNavigationContainer != null)
                await RegisterNavigationContainer.Rerender();
            if (RegisterNavigationContainer?.RegisterNavigationReadyToEditState != null)
                await RegisterNavigationContainer.RegisterNavigationReadyToEditState.Refresh();
            if (RegisterNavigationContainer?.RegisterNavigationIssuedInvoicesState != null)
                await RegisterNavigationContainer.RegisterNavigationIssuedInvoicesState.Refresh();
            if (RegisterNavigationContainer?.RegisterNavigationPaymentOptionsState != null)
                await RegisterNavigationContainer.RegisterNavigationPaymentOptionsState.Refresh();
            if (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState != null)
                await RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.Refresh();
            if (RegisterNavigationContainer?.RegisterNavigationIssuedDeliveryNotesState != null)
                await RegisterNavigationContainer.RegisterNavigationIssuedDeliveryNotesState.Refresh();
        }

        /// <summary>
        /// Adds the two save-view footer buttons. Both use ButtonId Other, so only their Name
        /// values, btnCompany and btnSelf, tell them apart.
        /// </summary>
        private void AddSaveViewButtons(SDialogOptions opt)
        {
            opt.AddPrimaryFooterButton(s =>
            {
                s.Name = "btnCompany";
                s.ButtonId = SDialogButtonId.Other;
                s.Text = Loc.GetAdminPanelServiceModuleActionsViewEditModeSaveCompany();
            });
            opt.AddCancelButton(s =>
            {
                s.Name = "btnSelf";
                s.ButtonId = SDialogButtonId.Other;
                s.Text = Loc.GetAdminPanelServiceModuleActionsViewEditModeSelf();
            });
        }
        /// <summary>
        /// Ending the subscription stops throttled requests from raising OnDocumentItemsChanged
        /// after disposal.
        /// </summary>
        public virtual void Dispose()
        {
            GC.SuppressFinalize(this);
            _subscription?.Dispose();
        }
    }
}
