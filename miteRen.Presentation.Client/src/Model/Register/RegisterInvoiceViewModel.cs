/*
 * Holds the state and services behind the register's invoice screen: the current invoice document,
 * its displayed items, the payment sub-models and the services the constructor receives, most of
 * which are also handed to the base view model. The constructor picks cash-payment rules by
 * country. A private copy constructor and GetPreviewViewModel build a preview instance that reuses
 * this one's services and UI references but has a new header and no document. Counts of
 * unfiscalized and unsynchronized invoices live in BehaviorSubjects, so they can be read at once
 * or watched as captions. Full synchronization runs as a single shared task behind a lock, which
 * PrepareFullSynchronization clears and RunOrContinueFullSynchronization starts or joins.
 */
using AutoMapper;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.Collections;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Enumerations.Report;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Services.Invoice;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Services.Page;
using miteRen.Presentation.Client.Shared.Components.Register;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Telerik.Blazor.Components;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using miteRen.Common.DTOs;
using miteRen.Presentation.Client.Pages;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using Telerik.DataSource.Extensions;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using GeneratedLocalization.miteRen.Common.Localization;

namespace miteRen.Presentation.Client.Model.Register
{
    public partial class RegisterInvoiceViewModel :
        RegisterBaseItemViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>,
        IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>
    {
        /// <summary>
        /// Const values are built into the assemblies that use them, so those callers keep the old
        /// limit until they are rebuilt.
        /// </summary>
        public const int MaxDrafts = 15;

        /// <summary>
        /// Holds the one shared full-synchronization run, guarded by fullSynchronizationLock. Null
        /// means no run has started since the last reset. A non-null task may still be running or
        /// may have already finished.
        /// </summary>
        private Task? fullSynchronizationTask;

        /// <summary>
        /// Starts at 0, so a new subscriber gets a value at once and UnfiscalizedInvoices can be
        /// read before the first refresh.
        /// </summary>
        private readonly BehaviorSubject<int> _unfiscalizedInvoices = new(0);

        /// <summary>
        /// Works like _unfiscalizedInvoices, but for invoices not yet synchronized; it also starts
        /// at 0.
        /// </summary>
        private readonly BehaviorSubject<int> _unsynchronizedInvoices = new(0);

        /// <summary>
        /// Filled once in the constructor from the backend import's last sync result.
        /// </summary>
        public string UnsyncError { get; set; } = string.Empty;

        /// <summary>
        /// The constructor sets this to 420 for Slovenia or 700 for Croatia; any other country
        /// keeps this default of 420.
        /// </summary>
        public decimal VatLiableMaxCashPayment { get; init; } = 420;
        /// <summary>
        /// The default accepts every amount. The constructor replaces it only for Slovenia and
        /// Croatia.
        /// </summary>
        public Func<decimal, bool, Task<bool>> CanAcceptCash { get; init; } = async (totalCash, hasVAT) => await Task.FromResult(true);

        /// <summary>
        /// The delay starts when the instance is created, not when the task is first awaited.
        /// </summary>
        private Task LastPrintedInvoiceTimeoutTask { get; set; } = Task.Delay(2000);

        public RegisterInvoiceSummaryViewModel PaymentSummaryModel { get; set; } = new RegisterInvoiceSummaryViewModel();

        public RegisterPaymentMethodsViewModel PaymentMethodsModel { get; set; } = new RegisterPaymentMethodsViewModel();

        public override RegisterInvoice Document { get; set; } = new RegisterInvoice();

        public Dictionary<string, decimal> ItemsInventoryMap { get; set; } = new();

        public override RangeObservableCollection<RegisterInvoiceItem> DisplayedDocumentItems { get; set; } = [];

        /// <summary>
        /// Used with EnterScope, so the lock is released when the using block ends, even if an
        /// exception is thrown.
        /// </summary>
        private readonly System.Threading.Lock fullSynchronizationLock = new();
        private readonly System.Threading.Lock documentItemsLock = new();

        /// <summary>
        /// PrepareFullSynchronization assigns a new list instead of clearing this one, so anyone
        /// still holding the old list keeps its entries.
        /// </summary>
        public List<ErrorDescription> FullSynchronizationErrors { get; set; } = [];

        public bool AllowItemInsert { get; set; } = true;

        /// <summary>
        /// Stores the services the base constructor does not take, builds the header view model,
        /// then sets the cash rules for the configured country.
        /// </summary>
        public RegisterInvoiceViewModel(
             IPosAppContext posContext,
             ICodeTableCacheService codeTableCacheService,
             IMapper mapper,
             IMediator mediator,
             IRegisterLoginService loginService,
             IDocumentCalculationService<InvoiceItemDto> invoiceCalculationService,
             IPosDialogService dialogs,
             IFiscalizationService fiscalService,
             IPaymentMethodService paymentMethod,
             IInvoiceService invoiceService,
             ClientLocalizer loc,
             CommonLocalizer commonLoc,
             IPricelistService pricelistService,
             IParameterService parameterService,
             IPosParameterService posParameterService,
             IPosPrintService printService,
             RegisterLayoutService layoutService,
             LayoutService screenLayoutService,
             IPosDialogService posDialogService,
             IPosInputModeService inputService,
             ISDialogService dialogService,
             FlexibleDialogService flexibleDialogService,
             IDialogProxyService dialogProxyService,
             IPosDisplayService displayService,
             IFURSNumberStatusProvider fURSNumberStatusProvider,
             IPosTerminalService terminalService,
             NavigationManager navigationManager,
             IPageService pageService,
             ICommonParametersLoader parameterLoader,
             IJSRuntime jsInvoker,
             IImportBackendDataService backendDataService,
             ILogger logger,
             EnumLocalizer enumLoc,
             IEmailService emailService,
             InvoiceRecalculationService invoiceRecalculationService,
             IServiceScopeFactory serviceScopeFactory)
            : base(
                 posContext,
                 codeTableCacheService,
                 loginService,
                 loc,
                 commonLoc,
                 mediator,
                 pricelistService,
                 posParameterService,
                 parameterService,
                 parameterLoader,
                 dialogs,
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
            ServiceScopeFactory = serviceScopeFactory;
            InvoiceRecalculationService = invoiceRecalculationService;
            InvoiceCalculationService = invoiceCalculationService;
            FiscalService = fiscalService;
            PaymentMethod = paymentMethod;
            InvoiceService = invoiceService;
            InputService = inputService;
            DisplayService = displayService;
            FURSNumberStatusProvider = fURSNumberStatusProvider;
            TerminalService = terminalService;
            EmailService = emailService;
            DialogProxyService = dialogProxyService;
            FlexibleDialogService = flexibleDialogService;
            ScreenLayoutService = screenLayoutService;
            PrintService = printService;

            // Property initializers run before the constructor body, so Document is already a new
            // RegisterInvoice when the header receives it.
            HeaderViewModel = new RegisterInvoiceHeaderViewModel(
                Loc,
                Document,
                CompoundItem: CompoundItem,
                fURSNumberStatusProvider: fURSNumberStatusProvider,
                posContext: PosContext,
                parameterLoader: parameterLoader);

            // Falls back to 0 when common parameters are not loaded, whereas the CommonParameters
            // property throws in that case.
            DiscountMode = ParameterLoader.CommonParameters?.DiscountMode ?? 0;
            UnsyncError = backendDataService.SyncResult.ErrorLines;

            // When common parameters are missing, the Slovenia rules apply. Countries with no case
            // here keep the defaults.
            switch (ParameterLoader.CommonParameters?.Country ?? miteRen.Common.Enumerations.Country.Slovenia)
            {
                case miteRen.Common.Enumerations.Country.Slovenia:
                    VatLiableMaxCashPayment = 420;
                    // The check is strict: a cash total of 5000 is accepted and 5000.01 is refused
                    // after a message box. The VAT flag has no effect on the result.
                    CanAcceptCash = async (totalCash, hasVAT) =>
                    {
                        if (totalCash > 5000)
                        {
                            await DialogService.ShowMessageBox(
                                loc.GetInvoicesCashNotAllowedTitle(),
                                loc.GetInvoicesCashNotAllowedMessage(5000, this.Currency),
                                "OK");

                            return false;
                        }
                        return true;
                    };
                    break;
                case miteRen.Common.Enumerations.Country.Croatia:
                    // Same pattern as Slovenia with a limit of 10000: 10000 passes and 10000.01 is
                    // refused.
                    VatLiableMaxCashPayment = 700;
                    CanAcceptCash = async (totalCash, _) =>
                    {
                        if (totalCash > 10000)
                        {
                            await DialogService.ShowMessageBox(
                                loc.GetInvoicesCashNotAllowedTitle(),
                                loc.GetInvoicesCashNotAllowedMessage(10000, this.Currency),
                                "OK");
                            return false;
                        }
                        return true;
                    };
                    break;
            }
        }

        /// <summary>
        /// Passes the existing instance's services to the base. Only the four services assigned
        /// below are set directly on the new instance. The listed property names are handed to
        /// CopyPropertiesFrom along with the source.
        /// </summary>
        private RegisterInvoiceViewModel(RegisterInvoiceViewModel existingViewModel)
            : base(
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
                 existingViewModel.PrintService,
                 existingViewModel.LayoutService)
        {
            DialogProxyService = existingViewModel.DialogProxyService;
            FlexibleDialogService = existingViewModel.FlexibleDialogService;
            ScreenLayoutService = existingViewModel.ScreenLayoutService;
            ServiceScopeFactory = existingViewModel.ServiceScopeFactory;

            this.CopyPropertiesFrom(existingViewModel,
                nameof(Document),
                nameof(CompoundItem),
                nameof(HeaderViewModel),
                nameof(InvoiceToQuery),
                nameof(DisplayedDocumentItems),
                nameof(ItemSearch),
                nameof(LegalPersonSearch),
                nameof(IssueInvoiceButton),
                nameof(RegisterHeader),
                nameof(ItemsToolbarPanel),
                nameof(InvoiceLegalPersonDiscountTable));
        }

        /// <summary>
        /// The clone gets a header with no document or compound item, and its Document is null.
        /// Members that read Document.Items, such as IsVoucherInvoice or AllowSellVoucher, throw
        /// NullReferenceException on the clone.
        /// </summary>
        public RegisterInvoiceViewModel GetPreviewViewModel()
        {
            var clone = new RegisterInvoiceViewModel(this);

            clone.HeaderViewModel = new RegisterInvoiceHeaderViewModel(
                Loc,
                null,
                null,
                fURSNumberStatusProvider: FURSNumberStatusProvider,
                posContext: PosContext,
                parameterLoader: ParameterLoader);

            clone.Document = null;
            // This resets the register state of the current instance, not the clone's, to Default.
            RegisterStateViewModel.SetState(RegisterInvoiceState.Default);

            return clone;
        }

        /// <summary>
        /// Each request runs in a new async service scope, so scoped dependencies resolved by the
        /// handlers are created for this call and disposed after it. The Send result is awaited
        /// inside the using block; returning the task without awaiting would dispose the scope
        /// while the handler might still be running.
        /// </summary>
        private async Task<TResponse> SendInScope<TResponse>(IRequest<TResponse> request, CancellationToken cancellationToken = default)
        {
            await using var scope = ServiceScopeFactory.CreateAsyncScope();
            // GetRequiredService throws if IMediator is not registered in the scoped provider.
            var scopedMediator = Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<IMediator>(scope.ServiceProvider);

            return await scopedMediator.Send(request, cancellationToken).ConfigureAwait(false);
        }

        public string DraftDiscardQuestionText(string draftName)
        {
            return Loc.GetInvoicesInvoiceDiscardInvoiceQuestionNoNumber(draftName);
        }

        public string DraftDiscardText
        {
            get
            {
                return Loc.GetInvoicesCancelInvoice();
            }
        }

        public string DraftContinueText
        {
            get
            {
                return Loc.GetInvoicesContinueInvoice();
            }
        }

        /// <summary>
        /// Builds an HTML fragment that uses &lt;br /&gt; line breaks, with an optional draft line,
        /// the issue time, the cashier line and an optional customer line. A missing IssueDateTime
        /// is formatted as default(DateTime).
        /// </summary>
        public string GetCardTitle(RegisterInvoice item)
        {
            var cardTitle = "";
            if (!string.IsNullOrEmpty(item.DraftName))
            {
                cardTitle += $"{Loc.GetLegalPersonsInvoice()} {item.DraftName} <br />";
            }
            cardTitle += $"{item.IssueDateTime.GetValueOrDefault():dd.MM.yyy HH:mm}";
            cardTitle += GetDraftCashierTitleLine(item);

            var customerLiabilityText = string.Empty;
            // A customer who is not VAT liable is shown by identification number; any other
            // liability value uses the VAT number. Empty values leave the bracketed text out.
            if (item.CustomerVATLiability == VATLiability.No)
            {
                if (!string.IsNullOrEmpty(item.CustomerIdentificationNumber))
                {
                    customerLiabilityText = "(" + item.CustomerIdentificationNumber + ")";
                }
            }
            else if (!string.IsNullOrEmpty(item.CustomerVAT))
            {
                customerLiabilityText = "(" + item.CustomerVAT + ")";
            }

            if (!string.IsNullOrEmpty(item.CustomerName))
            {
                // Names longer than 27 characters are cut to 24 characters plus "...", which gives
                // 27 characters in total. A break goes before the name when the bracket text and
                // the name together exceed 27 characters. For example, "(12345678)" is 10
                // characters; with a 20-character name the total is 30, so a break is added.
                cardTitle += $"<br /> {customerLiabilityText} {((customerLiabilityText.Length + item.CustomerName.Length) > 27 ? " <br />" : "")}{(item.CustomerName.Length > 27 ? item.CustomerName.Substring(0, 24) + "..." : item.CustomerName)}";
            }
            return cardTitle;
        }

        public bool PrintToScreen { get; set; } = false;

        public event EventHandler? OnLastInvoiceOk;

        public bool SyncRunning { get; set; } = false;
        private bool FullVoidInvoiceInProgress { get; set; } = false;

        public bool IsPrinting { get; private set; } = false;

        public bool FailFiscalization { get; set; } = false;

        public bool InvoicePaymentLocked { get; set; } = false;

        public string FiscalizingTitle => Loc.GetDialogsRefiscalizeOverlayTitle();

        /// <summary>
        /// True only when the sell-voucher menu item is enabled and no line has VoucherType.None.
        /// An empty document also gives true, because Any on no items is false.
        /// </summary>
        public bool AllowSellVoucher
        {
            get
            {
                if (HeaderViewModel.IsMenuItemSellVoucherEnabled)
                {
                    return !Document.Items.Any(w => w.VoucherType == VoucherType.None);
                }
                return false;
            }
        }

        public bool PromptForItemSelectionDetails { get; private set; }  = false;

        /// <summary>
        /// Only single-purpose voucher lines with a price above zero count; zero-priced or negative
        /// lines are ignored.
        /// </summary>
        public bool IsVoucherInvoice => Document.Items.Any(w => w.VoucherType == VoucherType.SinglePurpose && w.Price > default(decimal));

        /// <summary>
        /// A line counts when its item code is a cached item of type "V" and its price is above
        /// zero. The cached items are filtered again for every invoice line.
        /// </summary>
        public bool IsAdvanceInvoice => Document.Items.Any(w => CodeTableCacheService.Items.Where(c => c.Type == "V").Select(s => s.Id).Contains(w.ItemCode) && w.Price > default(decimal));

        /// <summary>
        /// Price is ignored here. A line counts only when its code exists in the cached items with
        /// a type other than "V"; codes not found in the cache do not count.
        /// </summary>
        public bool CanBeAdvanceInvoice => Document.Items.Any(w => CodeTableCacheService.Items.Where(a => a.Type != "V").Select(s => s.Id).Contains(w.ItemCode));

        public int DiscountMode { get; set; }

        /// <summary>
        /// Fails fast with InvalidOperationException when parameters are not loaded, unlike the
        /// null-tolerant reads in the constructor.
        /// </summary>
        private CommonParamModel CommonParameters =>
            ParameterLoader.CommonParameters
            ?? throw new InvalidOperationException(
                "CommonParameters must be loaded before using RegisterInvoiceViewModel.");

        /// <summary>
        /// A null PosContext or a missing current device both raise the localized
        /// UserFriendlyException.
        /// </summary>
        private miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs.PosDeviceConfigurationItemDto CurrentPosDevice => PosContext?.CurrentPosDevice
                                                               ?? throw new UserFriendlyException("PosContext.CurrentPosDevice does not exist!", Loc.GetExceptionNoContext());

        /// <summary>
        /// Each read returns a new pipeline over the subject. A subscriber gets the current caption
        /// at once, then one caption per pushed count; counts of zero or less map to an empty
        /// string.
        /// </summary>
        public IObservable<string> FiskalCaptionObservable => _unfiscalizedInvoices
            .Select(
                count => count > 0
                        ? Loc.GetDeviceRegistrationUnfiscalizedTitle(count)
                        : string.Empty
            );

        public IObservable<string> SynchronizationCaptionObservable => _unsynchronizedInvoices
            .Select(
                count => count > 0
                        ? Loc.GetDeviceRegistrationUnsynchronizedTitle(count)
                        : string.Empty
            );

        /// <summary>
        /// Synchronous read of the last pushed count; it is 0 until the first refresh.
        /// </summary>
        public int UnfiscalizedInvoices => _unfiscalizedInvoices.Value;

        public int UnsynchronizedInvoices => _unsynchronizedInvoices.Value;

        /// <summary>
        /// Awaits the count, then pushes it, which updates both the observable caption and
        /// FiskalCaption. If two refreshes overlap, the one that finishes last sets the value.
        /// </summary>
        public async Task RefreshUnfiscalizedInvoicesAsync()
        {
            var count = await GetUnfiscalizedInvoiceCount();
            _unfiscalizedInvoices.OnNext(count);
        }
        public async Task RefreshUnsynchronizedInvoicesAsync()
        {
            var count = await GetUnsynchronizedInvoicesCount();
            _unsynchronizedInvoices.OnNext(count);
        }
        /// <summary>
        /// Pull-based version of FiskalCaptionObservable that follows the same rule of empty text
        /// for zero or fewer.
        /// </summary>
        public string FiskalCaption
        {
            get
            {
                if (UnfiscalizedInvoices <= 0)
                {
                    return string.Empty;
                }

                return Loc.GetDeviceRegistrationUnfiscalizedTitle(UnfiscalizedInvoices);
            }
        }

        public string SynchronizationCaption
        {
            get
            {
                if (UnsynchronizedInvoices <= 0)
                {
                    return string.Empty;
                }

                return Loc.GetDeviceRegistrationUnsynchronizedTitle(UnsynchronizedInvoices);
            }
        }

        /// <summary>
        /// These customer-display callbacks are nullable and start unset, so they must be
        /// null-checked before they are invoked.
        /// </summary>
        public Action? CustomerDisplayPaymentFinishing { get; set; }

        public Action? CustomerDisplayPaymentFinishingEnded { get; set; }

        public Action<InvoiceDto, decimal?>? CustomerDisplayInvoiceCompleted { get; set; }

        public Action? CustomerDisplayNewInvoiceRequested { get; set; }

        /// <summary>
        /// Passes through to PosContext. With no context, reads return false and writes are
        /// ignored.
        /// </summary>
        public bool IsInitialized { get => PosContext?.IsInitialized ?? false; set { if (PosContext != null) PosContext.IsInitialized = value; } }

        /// <summary>
        /// Combines three state flags into the compound state this screen reports.
        /// </summary>
        public override RegisterInvoiceState CompoundState => RegisterInvoiceState.LastFiscalizedInvoiceHeader | RegisterInvoiceState.RegisterDefaultState | RegisterInvoiceState.AddingItemsView;

        public override RegisterInvoiceHeaderViewModel HeaderViewModel { get; set; }

        /// <summary>
        /// Pairs an invoice id with its pending return change. Null means no change is pending.
        /// </summary>
        private (string InvoiceId, IssuedInvoiceChangeModel ChangeModel)? PendingReturnItemsChange { get; set; }

        public Dictionary<string, object> InvoiceStateParameters { get; set; }

        /// <summary>
        /// Each read maps Document.Items into a new list, so edits to the returned list do not
        /// reach the document.
        /// </summary>
        public override List<RegisterInvoiceItem> DocumentItemList => Mapper.Map<List<InvoiceItemDto>, List<RegisterInvoiceItem>>(Document.Items);

        public override RegisterInvoice LastFinishedDocument { get; set; }

        public SelectedDocumentSearchParam InvoiceToQuery { get; set; }

        public TelerikGrid<RegisterInvoiceItem> InvoiceItemsGrid { get; set; }

        public IEmailService EmailService { get; init; }

        public InvoiceRecalculationService InvoiceRecalculationService { get; init; }

        private IServiceScopeFactory ServiceScopeFactory { get; init; }

        public IDocumentCalculationService<InvoiceItemDto> InvoiceCalculationService { get; init; }

        public IFiscalizationService FiscalService { get; init; }

        public IPaymentMethodService PaymentMethod { get; init; }

        public IInvoiceService InvoiceService { get; init; }

        public IPosTerminalService TerminalService { get; init; }

        public IDialogProxyService DialogProxyService { get; init; }

        public FlexibleDialogService FlexibleDialogService { get; init; }

        public LayoutService ScreenLayoutService { get; init; }

        public IPosInputModeService InputService { get; init; }

        public IPosDisplayService DisplayService { get; init; }

        public IFURSNumberStatusProvider FURSNumberStatusProvider { get; init; }

        public IssueInvoiceButton IssueInvoiceButton { get; set; }

        public override RegisterHeader<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel> RegisterHeader { get; set; }

        public InvoiceLegalPersonDiscountTable InvoiceLegalPersonDiscountTable { get; set; }

        public PaymentMethod? SelectedPaymentMethod { get; set; }

        public ParameterDto? LogoutAfterIssuingParameter { get; private set; }

        /// <summary>
        /// bool.TryParse ignores case and surrounding whitespace, so " TRUE " enables logout. A
        /// missing or unparsable value means false.
        /// </summary>
        public bool LogoutAfterIssuing =>
            bool.TryParse(LogoutAfterIssuingParameter?.Value, out bool result) && result;

        public ParameterDto? DefaultInvoiceOutputParameter { get; private set; }

        /// <summary>
        /// Falls back to Print when the value is missing, is not an integer, or is not a
        /// defined InvoiceOutputType member.
        /// </summary>
        public InvoiceOutputType DefaultInvoiceOutput =>
            int.TryParse(DefaultInvoiceOutputParameter?.Value, out var raw) &&
            Enum.IsDefined(typeof(InvoiceOutputType), raw)
            ? (InvoiceOutputType)raw
            : InvoiceOutputType.Print;

        /// <summary>
        /// Because the fallback output is Print, a missing or invalid parameter hides the copy
        /// option.
        /// </summary>
        public bool ShowPrintLastInvoiceCopy => DefaultInvoiceOutput != InvoiceOutputType.Print;

        /// <summary>
        /// The confirm action (Enter) OKs the finished invoice as the ready-to-edit panel's OK
        /// button does; with no panel shown nothing happens.
        /// </summary>
        public Task OnOkInvoice() => RegisterNavigationContainer?.RegisterNavigationReadyToEditState?.OnOkInvoice() ?? Task.CompletedTask;

        /// <summary>
        /// The issue button and the item-return flow finish the invoice by going to payment (Pay).
        /// </summary>
        public Task FinishInvoice(miteRen.Common.Enumerations.PaymentMethod? paymentMethod) => Pay(paymentMethod);


        public ParameterDto? LoginFocusModeParameter { get; private set; }

        /// <summary>
        /// Any parsable integer is cast directly to LoginFocusMode. Cashier is used only when the
        /// value is missing or not an integer.
        /// </summary>
        public LoginFocusMode LoginFocusMode =>
            int.TryParse(LoginFocusModeParameter?.Value, out var raw)
            ? (LoginFocusMode)raw
            : miteRen.Common.Enumerations.LoginFocusMode.Cashier;

        public bool Syncing { get; set; }
        public bool Synced { get; set; } = false;

        /// <summary>
        /// Under the lock, an existing task is returned whether it is running, finished or faulted.
        /// Otherwise the action is invoked and its task stored. For example, call A starts the run,
        /// call B made during it gets the same task, and a call after it finishes gets the finished
        /// task without running again until PrepareFullSynchronization resets it. The action's
        /// synchronous part runs while the lock is held.
        /// </summary>
        public Task RunOrContinueFullSynchronization(Func<Task> synchronizationAction)
        {
            using (fullSynchronizationLock.EnterScope())
            {
                return fullSynchronizationTask ??= synchronizationAction();
            }
        }

        /// <summary>
        /// Does nothing while a run is still in progress. Otherwise it clears the stored task,
        /// replaces the error list and clears Synced, so the next RunOrContinueFullSynchronization
        /// call starts a new run. Call it before RunOrContinueFullSynchronization.
        /// </summary>
        public void PrepareFullSynchronization()
        {
            using (fullSynchronizationLock.EnterScope())
            {
                if (fullSynchronizationTask != null && !fullSynchronizationTask.IsCompleted)
                {
                    return;
                }

                fullSynchronizationTask = null;
                FullSynchronizationErrors = [];
                Synced = false;
            }
        }

        public bool VATLiabilityNotified { get; set; } = false;

        public bool SmallAdjustmentViable { get; set; }

        public bool SmallAdjustmentApplied { get; set; }

        public bool SmallAdjustmentNew { get; set; }

        public bool SmallAdjustmentPrompted { get; set; }

        public bool SmallAdjustmentWorking { get; set; }

        public InvoiceSmallAdjustmentMode SmallAdjustmentMode { get; set; }

        public override event EventHandler<RegisterBaseViewModel<RegisterInvoice, RegisterInvoiceItem, RegisterInvoiceHeaderViewModel>>? OnDocumentItemChanged;
        public override event EventHandler<RegisterInvoiceItem>? OnScrollToItem;

        public override event EventHandler? OnNewDocumentInitialized;

        /// <summary>
        /// Tells the base which report kind this screen produces.
        /// </summary>
        public override ReportType ReportType => ReportType.Invoice;
    }
}
