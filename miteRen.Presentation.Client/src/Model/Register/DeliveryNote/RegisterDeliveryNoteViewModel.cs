/*
 * Runs the register screen for delivery notes. It holds the current document, its displayed items
 * and its header model, and adds catalog items to the document after checking advance items,
 * serial and batch numbers, discounts and prices. When the document is initialised, stored drafts
 * are looked at first: one is resumed if it fits, otherwise a new document is started. An item
 * that passes every check is added and the draft is then saved. Leaving any state other than the
 * draft or compound state releases an editing lock, whose lifecycle is guarded by a one-slot
 * semaphore that is created lazily.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using miteRen.Common;
using miteRen.Common.Collections;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Features.SerialNumber.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Model.DeliveryNote;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Services.Page;
using miteRen.Presentation.Client.Shared.Components.Register;
using miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using SortDescriptor = Telerik.DataSource.SortDescriptor;

namespace miteRen.Presentation.Client.Model.Register.DeliveryNote;

public partial class RegisterDeliveryNoteViewModel : RegisterBaseItemViewModel<RegisterDeliveryNote,
    RegisterDeliveryNoteItem,
    RegisterHeaderDeliveryNoteViewModel>, 
    IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>
{
    public readonly IPosInputModeService InputService;

    public readonly IDocumentCalculationService<DeliveryNoteItemDto> DeliveryNoteCalculationService;

    /// <summary>
    /// Backing field for DeliveryNoteEditingLockLifecycleSemaphore. It stays null until the first
    /// read, and LazyInitializer then stores exactly one instance even when the first reads happen
    /// at the same time.
    /// </summary>
    private SemaphoreSlim? DeliveryNoteEditingLockLifecycleSemaphoreBacking;
    private DeliveryNoteEditingLock? ActiveDeliveryNoteEditingLock;
    private CancellationTokenSource? DeliveryNoteEditingLockResendCancellation;
    private Task? DeliveryNoteEditingLockResendTask;
    /// <summary>
    /// The count query started by SynchronizationCaption. While this task is still running, further
    /// reads of the caption do not start a second query.
    /// </summary>
    private Task? UnsynchronizedDeliveryNotesLoadTask;

    public SAutoComplete<ShopDto>? ShopAutoComplete { get; set; }

    /// <summary>
    /// Null means the count has not been loaded yet. Setting it back to null makes the next read of
    /// SynchronizationCaption query the count again.
    /// </summary>
    public int? UnsynchronizedDeliveryNotes { get; set; }

    /// <summary>
    /// Filled by ReloadParameters from the IssuedDeliveryNoteTabIndex parameter. It keeps its
    /// previous value when the stored text is not an integer.
    /// </summary>
    public int IssuedDeliveryNoteTab { get; set; }

    public ParameterDto? IssueDeliveryNoteTabParameter { get; set; }

    public string UnsyncError { get; set; } = string.Empty;

    public bool IsSynchronized { get; set; } = true;

    public override RegisterInvoiceState CompoundState => RegisterInvoiceState.CompoundState;

    public override RegisterDeliveryNote Document
    {
        get => field;
        set => field = value;
    } = new RegisterDeliveryNote();

    public override RegisterDeliveryNote? LastFinishedDocument { get; set; }

    public SelectedDocumentSearchParam? DeliveryNoteToQuery { get; set; } = null;

    public override RangeObservableCollection<RegisterDeliveryNoteItem> DisplayedDocumentItems
    {
        get => field;
        set => field = value;
    } = new RangeObservableCollection<RegisterDeliveryNoteItem>();

    /// <summary>
    /// Each read maps Document.Items into a new list of register items, so changes made to the
    /// returned list do not reach the document.
    /// </summary>
    public override List<RegisterDeliveryNoteItem> DocumentItemList =>
        Mapper.Map<List<DeliveryNoteItemDto>, List<RegisterDeliveryNoteItem>>(Document?.Items);


    public string? SelectedAccountingBookGroup { get; set; }
    /// <summary>
    /// True when any item has a voucher type other than None and a positive price. A null document
    /// gives false through the == true comparison.
    /// </summary>
    public bool IsVoucherDocument =>
        Document?.Items.Any(w => w.VoucherType != VoucherType.None && w.Price > decimal.Zero) == true;

    /// <summary>
    /// Advance item codes are the cache entries of type "V". For example, if the cache holds "A1"
    /// with type "V", an item A1 priced 10 makes this true, while the same item at -10 (a used
    /// advance) does not. The set of codes is rebuilt for every item that is tested.
    /// </summary>
    public bool IsAdvanceDocument =>
        Document?.Items.Any(w =>
            CodeTableCacheService.Items
                .Where(c => c.Type == "V")
                .Select(s => s.Id)
                .Contains(w.ItemCode)
            && w.Price > decimal.Zero
        ) == true;

    private readonly TaskResultWrapper RecalculateWrapper = new TaskResultWrapper(true);


    /// <summary>
    /// The header model is bound to the Document and CompoundItem instances that exist at
    /// construction. DiscountMode falls back to 0 when the common parameters are not loaded yet.
    /// TransactionTypeList is projected from the localized enum dictionary and is empty when no
    /// localization is returned.
    /// </summary>
    public RegisterDeliveryNoteViewModel(
        IPosAppContext context,
        ICodeTableCacheService codeTableCacheService,
        IRegisterLoginService loginService,
        IMapper mapper,
        ClientLocalizer loc,
        CommonLocalizer commonLoc,
        IMediator mediator,
        IPricelistService pricelistService,
        IPosParameterService posParameterService,
        IParameterService parameterService,
        ICommonParametersLoader parameterLoader,
        ISDialogService dialogService,
        IPosDialogService posDialogService,
        IDocumentCalculationService<DeliveryNoteItemDto> deliveryNoteCalculationService,
        IPosInputModeService inputService,
        IPosPrintService printService,
        NavigationManager navigationManager,
        IJSRuntime jsInvoker,
        ILogger logger,
        IPageService pageService,
        EnumLocalizer enumLoc,
        RegisterLayoutService layoutService) : base(context,
        codeTableCacheService,
        loginService,
        loc,
        commonLoc,
        mediator,
        pricelistService,
        posParameterService,
        parameterService,
        parameterLoader,
        posDialogService,
        dialogService,
        mapper,
        navigationManager,
        jsInvoker,
        logger,
        pageService,
        enumLoc,
        printService,
        layoutService)
    {
        Mapper = mapper;

        DialogService = dialogService;

        DeliveryNoteCalculationService = deliveryNoteCalculationService;

        InputService = inputService;

        HeaderViewModel = new RegisterHeaderDeliveryNoteViewModel(Loc, Document, CompoundItem, context, mediator);

        DiscountMode = this.ParameterLoader.CommonParameters?.DiscountMode ?? 0;

        TransactionTypes = this.EnumLoc.GetLocalizedEnum<TransactionType>() ?? new Dictionary<TransactionType, string>();
        TransactionTypeList = TransactionTypes.Select(s => new TransactionTypeModel
        {
            Id = s.Key,
            Name = s.Value.ToString()
        }).ToList();
    }

    /// <summary>
    /// Throws instead of returning null. This means AddSelectedItemRequest needs the common
    /// parameters to be loaded before it can be called.
    /// </summary>
    private CommonParamModel CommonParameters =>
        ParameterLoader.CommonParameters ?? throw new InvalidOperationException("CommonParameters must be loaded before using RegisterDeliveryNoteViewModel.");

    /// <summary>
    /// Throws a user-facing exception with a localized message when no POS device is configured.
    /// Price lookups in AddSelectedItemRequest depend on this device.
    /// </summary>
    private PosDeviceConfigurationItemDto CurrentPosDevice =>
        PosContext?.CurrentPosDevice ?? throw new UserFriendlyException("PosContext.CurrentPosDevice does not exist!", Loc.GetExceptionNoContext());

    public override ReportType ReportType => ReportType.DeliveryNote;

    /// <summary>
    /// The editing lock is kept while the draft or compound state is active. Every other target
    /// state first releases the lock and only then runs the base transition, so the lock is already
    /// gone when the new state is entered.
    /// </summary>
    public override async Task<bool> GoToState(
        RegisterInvoiceState state,
        bool invokeStateChanged = true,
        Dictionary<string, object>? parameters = null)
    {
        if (state != RegisterInvoiceState.DraftDocument && state != RegisterInvoiceState.CompoundState)
        {
            await ReleaseDeliveryNoteEditingLock();
        }

        return await base.GoToState(state, invokeStateChanged, parameters);
    }

    /// <summary>
    /// Common parameters are reloaded first, then the tab parameter is read. A stored value of "2"
    /// sets IssuedDeliveryNoteTab to 2. A value of "abc" still stores the parameter object but
    /// leaves the tab index unchanged.
    /// </summary>
    public override async Task ReloadParameters()
    {
        await LoadParameters();

        GetParameterQuery query = new GetParameterQuery()
        {
            Name = "IssuedDeliveryNoteTabIndex"
        };

        Result<ParameterDto?> result = await this.Mediator.Send(query);

        if (result != null && result.Succeeded && result.Data != null)
        {
            IssueDeliveryNoteTabParameter = result.Data;

            if (int.TryParse(IssueDeliveryNoteTabParameter.Value, out int value))
            {
                IssuedDeliveryNoteTab = value;
            }
        }
    }

    /// <summary>
    /// Used only by GetPreviewViewModel. The copy shares every service of the existing model, and
    /// CopyPropertiesFrom skips the listed document-bound members so the preview does not alias the
    /// live document or its UI components.
    /// </summary>
    private RegisterDeliveryNoteViewModel(RegisterDeliveryNoteViewModel existingViewModel) : base(
        existingViewModel.PosContext,
        existingViewModel.CodeTableCacheService,
        existingViewModel.LoginService,
        existingViewModel.Loc,
        existingViewModel.CommonLoc,
        existingViewModel.Mediator,
        existingViewModel.PricelistService,
        existingViewModel.PosParameterService,
        existingViewModel.ParameterService,
        existingViewModel.ParameterLoader,
        existingViewModel.PosDialogService,
        existingViewModel.DialogService,
        existingViewModel.Mapper,
        existingViewModel.NavigationManager,
        existingViewModel.JSInvoker,
        existingViewModel.Logger,
        existingViewModel.PageService,
        existingViewModel.EnumLoc,
        existingViewModel.PrintService, existingViewModel.LayoutService)
    {
        // It's not desired to copy all properties, because those are not pointing to separate objects.
        this.CopyPropertiesFrom(existingViewModel, ignoreFields: new List<string>(10) { "Document", "CompoundItem", "HeaderViewModel", "DisplayedDocumentItems", "ItemSearch", "LegalPersonSearch", "IssueDeliveryNoteButton", "RegisterHeader", "ItemsToolbarPanel", "TransactionTypes" });
    }


    public string DraftDiscardQuestionText(string draftName)
    {
        return Loc.GetDeliveryNotesDraftsDiscardQuestion(draftName);
    }

    public string DraftDiscardText => Loc.GetDeliveryNotesDraftsDiscardDeliveryNote();
    public string DraftContinueText => Loc.GetDeliveryNotesDraftsContinue();

    /// <summary>
    /// Builds an HTML fragment for a draft card: an optional draft-name line, the date, the cashier
    /// line, then the customer. The VAT number is shown unless the VAT liability is NoData, in
    /// which case the identification number is shown. A name longer than 27 characters is cut to 24
    /// characters plus "...". A line break goes before the name when the ID and name together
    /// exceed 27 characters; for example, "(12345678)" (10 characters) with a 20-character name
    /// gives 30, so a break is inserted and the name is kept whole.
    /// </summary>
    public string GetCardTitle(RegisterDeliveryNote item)
    {
        string cardTitle = string.Empty;
        if (!string.IsNullOrEmpty(item.DraftName))
        {
            cardTitle += Loc.GetLegalPersonsInvoice() + " " + item.DraftName + " <br />";
        }

        cardTitle += $"{item.DeliveryNoteDate:dd.MM.yyy}";
        cardTitle += GetDraftCashierTitleLine(item);

        string idNumber = string.Empty;
        if (item.CustomerVATLiability == VATLiability.NoData)
        {
            if (!string.IsNullOrEmpty(item.CustomerIdentificationNumber))
            {
                idNumber = "(" + item.CustomerIdentificationNumber + ")";
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(item.CustomerVAT))
            {
                idNumber = "(" + item.CustomerVAT + ")";
            }
        }

        if (!string.IsNullOrEmpty(item.CustomerName))
        {
            cardTitle +=
                $"<br /> {idNumber} {((idNumber.Length + item.CustomerName.Length > 27) ? " <br />" : "")}{((item.CustomerName.Length > 27) ? item.CustomerName.Substring(0, 24) + "..." : item.CustomerName)}";
        }

        return cardTitle;
    }

    /// <summary>
    /// The preview gets its own header model with no document, and its Document is cleared. The
    /// register state is switched to the draft list before the preview is returned.
    /// </summary>
    public RegisterDeliveryNoteViewModel GetPreviewViewModel()
    {
        RegisterDeliveryNoteViewModel result = new RegisterDeliveryNoteViewModel(this);
        result.HeaderViewModel = new RegisterHeaderDeliveryNoteViewModel(Loc, null, null, PosContext, Mediator);
        result.Document = null;

        RegisterStateViewModel.SetState(RegisterInvoiceState.DraftDocuments);
        return result;
    }

    public string SynchronizationCaption
    {
        get
        {
            if (UnsynchronizedDeliveryNotes == null && (UnsynchronizedDeliveryNotesLoadTask == null || UnsynchronizedDeliveryNotesLoadTask.IsCompleted))
            {
                // The count is fetched once in the background and then cached. Until it arrives
                // the caption is empty; on arrival the ready-to-edit view is redrawn. The query runs
                // again only after UnsynchronizedDeliveryNotes is reset to null. A count of zero or
                // less gives an empty caption.
                UnsynchronizedDeliveryNotesLoadTask = LoadUnsynchronizedDeliveryNotesCount();
            }

            // Comparing a null int? with > 0 gives false, so the caption stays empty until the
            // count has loaded.
            return UnsynchronizedDeliveryNotes > 0
                ? Loc.GetDeliveryNotesUnsynchronized(UnsynchronizedDeliveryNotes!)
                : String.Empty;
        }
    }

    /// <summary>
    /// Stores the count first and then redraws the ready-to-edit view. When that view is not
    /// present, awaiting a completed task makes the refresh a no-op.
    /// </summary>
    private async Task LoadUnsynchronizedDeliveryNotesCount()
    {
        UnsynchronizedDeliveryNotes = await GetUnsynchronizedDeliveryNotesCount();
        await (RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState?.Refresh() ?? Task.CompletedTask);
    }

    public RegisterLastDeliveryNoteFinishedInfo? RegisterLastDeliveryNoteFinishedInfo { get; set; }


    public Action? CustomerDisplayDeliveryNoteFinishing { get; set; }

    public Action? CustomerDisplayDeliveryNoteFinishingEnded { get; set; }

    public Action<DeliveryNoteDto>? CustomerDisplayDeliveryNoteCompleted { get; set; }

    public Action? CustomerDisplayNewDeliveryNoteRequested { get; set; }

    public override RegisterHeaderDeliveryNoteViewModel HeaderViewModel { get; set; }

    public override RegisterHeader<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>? RegisterHeader
    {
        get => field;
        set => field = value;
    }

    /// <summary>
    /// Serialises acquiring and releasing the editing lock; the semaphore allows only one holder at
    /// a time.
    /// </summary>
    private SemaphoreSlim DeliveryNoteEditingLockLifecycleSemaphore =>
        LazyInitializer.EnsureInitialized(ref DeliveryNoteEditingLockLifecycleSemaphoreBacking, () => new SemaphoreSlim(1, 1));

    public IssueDeliveryNoteButton? IssueDeliveryNoteButton { get; set; }

    public override event EventHandler<RegisterBaseViewModel<RegisterDeliveryNote, RegisterDeliveryNoteItem, RegisterHeaderDeliveryNoteViewModel>>? OnDocumentItemChanged;

    public override event EventHandler<RegisterDeliveryNoteItem>? OnScrollToItem;

    public override event EventHandler? OnNewDocumentInitialized;

    public DeliveryNotePricesTable? DeliveryNotePricesTable { get; set; }

    public RegisterDeliveryNoteItems? RegisterDeliveryNoteItems { get; set; }

    public override bool ShowLastFinishedDocumentPanel { get; set; }

    public int DiscountMode { get; set; }

    public Dictionary<TransactionType, string>? TransactionTypes { get; init; }
    public List<TransactionTypeModel>? TransactionTypeList { get; init; }

    /// <summary>
    /// Without emptyDraft, the first draft in the order returned by GetDraftDocuments is resumed. A
    /// new document is started only when there are no drafts at all, or when an empty draft was
    /// requested and none exists.
    /// </summary>
    public override async Task OnInitializeDocument(bool emptyDraft = false)
    {
        List<RegisterDeliveryNote> draftDocuments = await GetDraftDocuments();

        if (draftDocuments.Count != 0)
        {
            if (emptyDraft)
            {
                // Prefers a draft that has no items and no customer. If there is none, a new
                // document is started and the filled drafts are kept.
                RegisterDeliveryNote? emptyDraftDocument = draftDocuments.FirstOrDefault(f => f.Items.Count == 0 && string.IsNullOrEmpty(f.CustomerId));

                if (emptyDraftDocument != null)
                {
                    await InitializeFromDraftDocument(emptyDraftDocument.Id);
                }
                else
                {
                    await InitializeNewDocument(false);
                }
            }
            else
            {
                await InitializeFromDraftDocument(draftDocuments.First().Id);
            }
        }
        else
        {
            await InitializeNewDocument();
        }
    }

    /// <summary>
    /// Works on a copy of the selected item, so the catalog item passed in is never changed. Any
    /// failed check or cancelled dialog returns before the item is added, and the draft is then not
    /// updated.
    /// </summary>
    public override async Task AddSelectedItemRequest(ItemDto item, ItemEANDto? EAN = null)
    {
        ItemDto newItem = new ItemDto();
        newItem.CopyPropertiesFrom(item);

        // An advance item ("V") needs a customer with a name. It is refused when the document
        // already holds an advance item with a negative value, meaning an advance has already been
        // used. Accepting one marks the header as an advance document.
        if (item.Type == "V")
        {
            if (Document.LegalPerson == null || string.IsNullOrEmpty(Document.LegalPerson.Name))
            {
                await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsLegalPerson());
                return;
            }

            if (Document.Items.Any(w => w.Type == "V" && w.Value < decimal.Zero))
            {
                await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsUsedAdvances());
                return;
            }

            HeaderViewModel.IsAdvanceDocument = true;
        }

        // The wholesale advance item code from the common parameters is always refused here with a
        // warning.
        if (item.Id == CommonParameters.WholesaleAdvanceItemCode)
        {
            await PosDialogService.GetSaleWarningMessage(Loc.GetLegalPersonsAdvancesWarningsWholesaleItem());
            return;
        }

        // A serial number is requested only when the module is enabled and the item uses serial
        // numbers. The value returned by the dialog, with its prefix, replaces the item's serial
        // number.
        if (CommonParameters.SerialNumbersModule && newItem.SerialNumberMode > SerialNumberMode.None)
        {
            (bool successfullySavedSore, string serialNumberWithPrefix) =
                await PosDialogService.GetSerialNumberDialog(newItem, CommonParameters.SerialNumberControl);

            // User cancelled transaction.
            if (!successfullySavedSore)
            {
                return;
            }

            newItem.SerialNumber = serialNumberWithPrefix;
        }

        // A cancelled batch dialog stops the add unless the mode is NoBatchNumberSkip. In that
        // mode the item goes on with the batch number it already had.
        if (CommonParameters.EnableBatch && newItem.BatchNumberMode != BatchNumberMode.NoBatchNumber)
        {
            (bool result, string batchNumber) = await PosDialogService.GetBatchNumberDialog(newItem, newItem.BatchNumberMode);

            if (!result && newItem.BatchNumberMode != BatchNumberMode.NoBatchNumberSkip)
            {
                return;
            }

            newItem.BatchNumber = result ? batchNumber : newItem.BatchNumber;
        }


        var legalPerson = Document.LegalPerson;

        // A single pricing line whose quantity is taken from the scanned EAN, or 1 when no EAN was
        // given.
        List<ItemInfo> items = new List<ItemInfo>
        {
            new ItemInfo
            {
                ItemCode = newItem.Id,
                Quantity = EAN?.Quantity ?? 1
            }
        };

        // A discount query result that is non-zero is applied at once. It can still be replaced
        // below by the discount that comes with the price information.
        DiscountInfoForItemDto? discountResult = PricelistService
            .GetDiscount(new GetDiscountQuery
            {
                Items = items,
                LegalPersonId = legalPerson?.Id,
                DiscountMode = CommonParameters.DiscountMode
            }).FirstOrDefault();

        if (discountResult != null && discountResult.Discount != decimal.Zero)
        {
            newItem.DiscountPercent = discountResult.Discount;
        }

        // The price lookup uses the device's default price segment, the document's forced price
        // segment and, when the customer's loyalty card is valid, the loyalty price list. When no
        // price is found, price and discount stay as they were copied.
        PriceInfoForItemDto? priceResult = PricelistService.GetPrices(new GetPriceInfoQuery
        {
            Items = items,
            LegalPersonId = legalPerson?.Id,
            DefaultPricelistId = CurrentPosDevice.DefaultPriceSegment,
            ForcedPricelistId = Document.PriceSegmentId,
            EnableLoyaltyCardPriceList = legalPerson?.LoyalityCardValid ?? false
        }).Values.FirstOrDefault();

        if (priceResult != null)
        {
            newItem.Price = priceResult.SellingPrice;
            newItem.PriceWithoutVAT = priceResult.SellingPriceWithoutVAT;
            if (ShouldApplyPriceInfoDiscount(discountResult, priceResult))
            {
                newItem.DiscountPercent = priceResult.Discount ?? decimal.Zero;
            }
            else if (discountResult?.DiscountFound != true)
            {
                newItem.DiscountPercent = newItem.DefaultDiscountPercent;
            }
        }

        // Applies only when the document discount is larger than the item's. For example, a
        // document discount of 10 and an item discount of 5 asks the user whether to use 10, while
        // an item discount of 0 takes 10 without asking. A null item discount makes the lifted
        // comparison false, so this whole block is skipped.
        if (Document.DiscountPercent > newItem.DiscountPercent)
        {
            if (newItem.DiscountPercent != null && newItem.DiscountPercent > decimal.Zero)
            {
                bool? confirmed = await DialogService.ShowYesNoMessageBox(string.Empty,
                    new MarkupString(Loc.GetDeliveryNotesDeliveryNoteMultipleDiscountsFound(Document.DiscountPercent, newItem.DiscountPercent)));

                if (confirmed == true)
                {
                    newItem.DiscountPercent = Document.DiscountPercent;
                }
            }
            else
            {
                newItem.DiscountPercent = Document.DiscountPercent;
            }
        }

        // The second and third discounts are always taken from the document, and are zero when the
        // document has none.
        newItem.DiscountPercent2 = Document.DiscountPercent2 ?? decimal.Zero;
        newItem.DiscountPercent3 = Document.DiscountPercent3 ?? decimal.Zero;

        // The EAN quantity and value are passed through; both are null when the item was not
        // selected by EAN.
        await AddDeliveryNoteItem(newItem, EAN?.Quantity, EAN?.Value);


        // The draft is saved after every successful add, so a reload can resume the document with
        // this item in it.
        await UpdateDraftDocument(Document).ConfigureAwait(false);
    }
}
