/*
 * Blazor layout base for the point-of-sale register: it drives the cashier login screen, starts a
 * background warmup of the register view model and caches, routes navigation-menu clicks to
 * register states, and feeds keyboard input into the hot-key action pipeline. Login state comes
 * from RegisterLoginService.RequestState and is stored in ViewModel.CurrentState, which later
 * renders use to decide which action containers are active. WarmupStart and ExecuteLogin share
 * PreloadTaskResultWrapper, so a login waits for a running warmup before refreshing state.
 * JavaScript gets a reference to this instance after the first render and can call back into it,
 * and DisposeAsync undoes the subscriptions, containers and JS registration made during rendering.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.JSInterop;
using miteRen.Common;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Localization.Services;
using miteRen.Common.Models;
using miteRen.Common.Models.Actions;
using miteRen.Common.UI;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Infrastructure.Client.Services.Invoice;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Extensions;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Actions;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Services.Page;
using Toolbelt.Blazor.HotKeys2;
using ShortcutCode = miteRen.Common.Enumerations.Shortcut.Code;
using ShortcutKey = miteRen.Common.Enumerations.Shortcut.Key;

namespace miteRen.Presentation.Client.Shared.Components.Register.Layouts;

/// <summary>
/// Component base that the register layouts inherit; most members are injected services handed on
/// to the view model or used by the login, menu and shortcut handlers below.
/// </summary>
public class BaseRegisterLayout : AppContextBase, IAsyncDisposable
{
    #region Fields

    private IDisposable? _navLockerDispose;
    HotKeysContext HotKeysContext;
    /// <summary>
    /// Global action container pushed onto the hot-key context once, on first render; removed again
    /// only in DisposeAsync.
    /// </summary>
    private IActionContainer? _globalActionContainer;
    /// <summary>
    /// Register action container; non-null only while the register is in the Ready state, and
    /// pushed or removed from the hot-key context as that state changes between renders.
    /// </summary>
    private IActionContainer? _registerActionContainer;

    /// <summary>
    /// Reference handed to the browser script so it can call the JSInvokable methods; disposed in
    /// DisposeAsync.
    /// </summary>
    private DotNetObjectReference<BaseRegisterLayout>? _registerReference;
    /// <summary>
    /// Becomes true only after the first-render hot-key setup finishes; later renders skip
    /// container handling until then.
    /// </summary>
    private bool _hotKeysInitialized;
    /// <summary>
    /// Set at the start of DisposeAsync; checked after each await so that work finishing after
    /// disposal does nothing.
    /// </summary>
    private bool _disposed;
    /// <summary>
    /// Set after a login attempt that leaves the screen waiting for a cashier, so the next
    /// PinTextBoxAfterRender puts focus back on the PIN box.
    /// </summary>
    private bool _restoreLoginFocus;

    /// <summary>
    /// Tipka na zadnjoj stisnutoj tipkovnici
    /// </summary>
    private Key? lastKeyPress { get; set; }
    /// <summary>
    /// Vrijeme kada je stisnuta zadnja tipka
    /// </summary>
    private DateTime? lastKeyPressTime { get; set; }
    #endregion

    #region MyRegion
    public ShortcutVisibility Shortcut { get; set; } = new ShortcutVisibility();
    /// <summary>
    /// Block the application in case license is expired
    /// </summary>
    protected bool BlockDueToLicenseExpiration { get; set; }

    /// <summary>
    /// Code table cache injector
    /// </summary>
    [Inject]
    public ICodeTableCacheService CodeTableCacheService { get; set; }

    /// <summary>
    /// Invoice calculation injector
    /// </summary>
    [Inject]
    public IDocumentCalculationService<InvoiceItemDto> InvoiceCalculationService { get; set; }

    /// <summary>
    /// Delivery note calculation injector
    /// </summary>
    [Inject]
    public IDocumentCalculationService<DeliveryNoteItemDto> DeliveryNoteCalculationService { get; set; }

    /// <summary>
    /// Mapper injector
    /// </summary>
    [Inject]
    public IMapper Mapper { get; set; }

    /// <summary>
    /// Mediator agent injector
    /// </summary>
    [Inject]
    public MediatR.IMediator Mediator { get; set; }

    /// <summary>
    /// Pricelist service injector
    /// </summary>
    [Inject]
    public IPricelistService PricelistService { get; set; }

    /// <summary>
    /// Register login service injector
    /// </summary>
    [Inject]
    public IRegisterLoginService RegisterLoginService { get; set; }

    /// <summary>
    /// Dialogs injector
    /// </summary>
    [Inject]
    public IPosDialogService PosDialogs { get; set; }

    /// <summary>
    /// Fiscalization service
    /// </summary>
    [Inject]
    public IFiscalizationService FiscalService { get; set; }

    /// <summary>
    /// Payment method cache service
    /// </summary>
    [Inject]
    public IPaymentMethodService PaymentMethodService { get; set; }

    /// <summary>
    /// Invoice DB service
    /// </summary>
    [Inject]
    public IInvoiceService InvoiceService { get; set; }

    /// <summary>
    /// Print service
    /// </summary>
    [Inject]
    public IPosPrintService PrintService { get; set; }

    /// <summary>
    /// Terminal service
    /// </summary>
    [Inject]
    public IPosTerminalService TerminalService { get; set; }

    /// <summary>
    /// Parameter service
    /// </summary>
    [Inject]
    public IParameterService ParameterService { get; set; }

    /// <summary>
    /// POS parameter service
    /// </summary>
    [Inject]
    public IPosParameterService PosParameterService { get; set; }

    /// <summary>
    /// Layout service injector
    /// </summary>
    [Inject]
    private RegisterLayoutService LayoutService { get; set; }

    /// <summary>
    /// Screen Layout service injector
    /// </summary>
    [Inject]
    public LayoutService ScreenLayoutService { get; set; }

    /// <summary>
    /// POS Dialog service
    /// </summary>
    [Inject]
    public IPosDialogService PosDialogService { get; set; }

    /// <summary>
    /// FlexibleDialogService
    /// </summary>
    [Inject]
    public FlexibleDialogService FlexibleDialogService { get; set; }

    /// <summary>
    /// Dialog proxy service
    /// </summary>
    [Inject]
    public IDialogProxyService DialogProxyService { get; set; }

    /// <summary>
    /// Input service
    /// </summary>
    [Inject]
    public IPosInputModeService InputService { get; set; }

    /// <summary>
    /// FURS number status provider
    /// </summary>
    [Inject]
    public IFURSNumberStatusProvider FURSNumberStatusProvider { get; set; }

    /// <summary>
    /// Display service
    /// </summary>
    [Inject]
    public IPosDisplayService DisplayService { get; set; }

    /// <summary>
    /// Navigation manager
    /// </summary>
    [Inject]
    public NavigationManager NavigationManager { get; set; }

    /// <summary>
    /// Support databse access
    /// </summary>
    [Inject]
    public SupportDatabaseAccess DatabaseAccess { get; set; }

    /// <summary>
    /// Page navigation service
    /// </summary>
    [Inject]
    public IPageService PageService { get; set; }

    /// <summary>
    /// Common data loader
    /// </summary>
    [Inject]
    public ICommonParametersLoader ParameterLoader { get; set; }

    /// <summary>
    /// Backend data sync
    /// </summary>
    [Inject]
    public IImportBackendDataService ImportBackendDataService { get; set; }

    /// <summary>
    /// Logger provider
    /// </summary>
    [Inject]
    public ILogger Logger { get; set; }

    /// <summary>
    /// Email service
    /// </summary>
    [Inject]
    public IEmailService EmailService { get; set; }

    /// <summary>
    /// Action container provider
    /// </summary>
    [Inject]
    public IActionContainerProvider ActionContainerProvider { get; set; }

    /// <summary>
    /// POS action repository
    /// </summary>
    [Inject]
    public PosActionRepository PosActionRepository { get; set; }

    /// <summary>
    /// Hot-key context
    /// </summary>
    [Inject]
    public IHotKeyContext HotKeyContext { get; set; }

    /// <summary>
    /// Hot-keys
    /// </summary>
    [Inject]
    public HotKeys HotKeys { get; set; }

    /// <summary>
    /// JSR runtime
    /// </summary>
    [Inject]
    public IJSRuntime JS { get; set; }

    /// <summary>
    /// Locaizer
    /// </summary>
    [Inject]
    public ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Enum localizer
    /// </summary>
    [Inject]
    public EnumLocalizer EnumLoc { get; set; }

    /// <summary>
    /// Common locaizer
    /// </summary>
    [Inject]
    public CommonLocalizer CommonLoc { get; set; }

    /// <summary>
    /// Backend data sync
    /// </summary>
    [Inject]
    public IImportBackendDataService BackendDataService { get; set; }

    /// <summary>
    /// Invoice recalculation service
    /// </summary>
    [Inject]
    public InvoiceRecalculationService InvoiceRecalculationService { get; set; }

    /// <summary>
    /// Register navigation container
    /// </summary>
    public RegisterNavigationContainer? RegisterNavigationContainer { get; set; }
    public RegisterPortraitNavigationContainer? RegisterPortraitNavigationContainer { get; set; }

    /// <summary>
    /// View model
    /// </summary>
    [Inject]
    public RegisterViewModel ViewModel { get; set; }

    /// <summary>
    /// Toast service
    /// </summary>
    [Inject]
    public IToastService ToastService { get; set; }

    /// <summary>
    /// True once WarmupStart has run; ExecuteLogin then waits for the preload task before
    /// refreshing state.
    /// </summary>
    private bool WarmupStarted { get; set; }

    #endregion

    #region UI fields
    protected STextBox? PinTextBoxRef { get; set; }
    #endregion

    #region Init Methods
    /// <summary>
    /// Asks the login service for the current register state, shows its error in a message box if
    /// there is one, and starts the background warmup.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            var state = await RegisterLoginService.RequestState();

            ViewModel.CurrentState = state.state;

            if (!string.IsNullOrEmpty(state.errorTitle) || !string.IsNullOrEmpty(state.errorMessage))
            {
                await DialogService.ShowMessageBox(state.errorTitle, state.errorMessage);
            }

            // Warmup runs even when an error message was shown, because WarmupStart does not check
            // the returned state.
            WarmupStart();
        }
        catch
        {
        }
    }

    /// <summary>
    /// On first render it sets up hot keys and the JS link; on every render it syncs the register
    /// action container with the current state and starts the hot-key context.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (_disposed)
        {
            return;
        }

        if (firstRender)
        {
            // Component disposal may happen while this await runs, so the _disposed check after it
            // stops setup on a torn-down instance.
            await PosActionRepository.InitializeAsync();

            if (_disposed)
            {
                return;
            }

            // The key-down handler is subscribed here and unsubscribed in DisposeAsync; both steps
            // must stay paired.
            HotKeysContext = HotKeys.CreateContext();
            HotKeys.KeyDown += HotKeys_OnKeyDown;

            _globalActionContainer = ActionContainerProvider.GetGlobalContainer();

            if (_globalActionContainer != null)
            {
                HotKeyContext.Push(_globalActionContainer);
            }

            _registerReference = DotNetObjectReference.Create(this);
            // Registers this instance with the page script, which uses the reference to call
            // OnClickWindowEvent and LogoutCashier.
            await JS.InvokeVoidAsync("SetRegisterInstance", _registerReference);

            if (_disposed)
            {
                return;
            }

            _hotKeysInitialized = true;

            // Forces another render so the per-render container logic below runs with
            // _hotKeysInitialized now true.
            await InvokeAsync(StateHasChanged);
        }

        if (_disposed || !_hotKeysInitialized)
        {
            return;
        }

        // Outside the Ready state the register shortcuts are taken off the hot-key context and the
        // field cleared, so they are pushed again on the next Ready render.
        if (ViewModel.CurrentState != RegisterState.Ready)
        {
            if (_registerActionContainer != null)
            {
                HotKeyContext.Remove(_registerActionContainer);
                _registerActionContainer = null;
            }

            return;
        }

        // The register container is fetched and pushed only once per Ready period; the null check
        // keeps repeated renders from pushing it again.
        if (_registerActionContainer == null)
        {
            _registerActionContainer = ActionContainerProvider.GetActionContainer(PosActionGroupId.Register);

            if (_registerActionContainer != null)
            {
                // The container works against whichever document view model matches the register
                // mode, invoice first, then delivery note; if neither applies, no context is set.
                if (RegisterStateViewModel.IsInvoiceState &&
                    ViewModel.InvoiceViewModel is not null)
                {
                    _registerActionContainer.SetContext(ViewModel.InvoiceViewModel);
                }
                else if (RegisterStateViewModel.IsDeliveryNoteState &&
                    ViewModel.DeliveryNoteViewModel is not null)
                {
                    _registerActionContainer.SetContext(ViewModel.DeliveryNoteViewModel);
                }

                HotKeyContext.Push(_registerActionContainer);
            }
        }

        // Called on every render that reaches this point, after any push or removal above.
        HotKeyContext.Start();
    }
    #endregion Init Methods

    #region Load
    /// <summary>
    /// Doubles as a busy flag: while true, new login attempts and key-down events are ignored.
    /// </summary>
    public bool IsLoaderVisible { get; set; }

    protected Task OnCashierPinValueConfirmed(NumericKeyPadValue value)
    {
        return ExecuteLogin(value.ValueAsText);
    }

    /// <summary>
    /// Starts one login attempt from a PIN or RFID text; returns at once when the text is null or
    /// another attempt is still running, and does the real work in a background task.
    /// </summary>
    protected async Task ExecuteLogin(string? loginValue)
    {
        if (loginValue is null) return;
        if (IsLoaderVisible) return;

        IsLoaderVisible = true;

        ToastService.Clear();

        // Renders the loader before the work starts; the short delay gives the UI a chance to
        // paint it.
        await InvokeAsync(StateHasChanged);
        await Task.Delay(10);


        TaskHelper.ExecuteTask(async cancellationToken =>
        {
            try
            {
                // Input is lower-cased so the "rfid" marker below is found whatever its case.
                loginValue = loginValue?.ToLower() ?? string.Empty;

                // After a successful login the query reloads settings and loads the cashier's
                // permissions in parallel.
                var queryItem = new GetCashierQuery
                {
                    AfterLoginAction = cashier =>
                        Task.WhenAll(ParameterLoader.ReloadSettings(), ParameterLoader.LoadPermissions(cashier.Id))
                };
                // Any value longer than six characters counts as an RFID read with the "rfid" text
                // removed; shorter ones are PINs. For example "RFID00123456" becomes "00123456"
                // and is hashed as RFID, while "1234" is hashed as a PIN; a seven-digit entry
                // takes the RFID path.
                if (!string.IsNullOrEmpty(loginValue) && loginValue.Length > 6)
                {
                    queryItem.SetRfidComputeHash(loginValue.Replace("rfid", "") ?? "");
                }
                else
                {
                    queryItem.SetPinComputeHash(loginValue ?? "");
                }

                var resp = await RegisterLoginService.Login(queryItem);

                if (resp)
                {
                    // On the first login the general data preload may still be running; state is
                    // refreshed only after it completes.
                    if (WarmupStarted)
                    {
                        //čeka da se LoadGeneralData završi kod prvog logina.
                        await PreloadTaskResultWrapper.Completion;
                    }

                    await RefreshStateAfterLogin();
                }
                else
                {
                    // A failed login shows a non-closable error toast with a zero duration and
                    // re-renders; the entered value is not kept.
                    await InvokeAsync(() =>
                    {
                        ToastService.Error(Loc.GetDeviceRegistrationWrongPIN(),
                            options =>
                            {
                                options.Closable = false;
                                options.Duration = TimeSpan.Zero;
                            });

                        StateHasChanged();
                    });
                }
            }
            finally
            {
                // Runs on the render thread whether the login succeeded, failed or threw, so the
                // loader is always hidden again.
                await InvokeAsync(() =>
                {
                    IsLoaderVisible = false;

                    if (!_disposed)
                    {
                        // Focus returns to the PIN box only if the register is still waiting for a
                        // cashier after this attempt.
                        _restoreLoginFocus = ViewModel.CurrentState == RegisterState.CashierContextRequired;
                        StateHasChanged();
                    }
                });
            }
        });

        // Completes a successful login: a cashier without a VAT number gets an error toast and the
        // state is left as it was; otherwise the register state is requested again and any error
        // is shown before re-rendering.
        async Task RefreshStateAfterLogin()
        {
            if (string.IsNullOrEmpty(RegisterLoginService.CurrentCashier?.VatNumber))
            {
                await InvokeAsync(() =>
                {
                    ToastService.Error(Loc.GetDeviceRegistrationCashierPinMandatory(),
                        options =>
                        {
                            options.Closable = false;
                            options.Duration = TimeSpan.Zero;
                        });

                    StateHasChanged();
                });

                return;
            }

            var state = await RegisterLoginService.RequestState();

            ViewModel.CurrentState = state.state;

            if (!string.IsNullOrEmpty(state.errorTitle) || !string.IsNullOrEmpty(state.errorMessage))
            {
                await DialogService.ShowMessageBox(state.errorTitle, state.errorMessage);
            }

            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Enter in the PIN text box logs in with the box's current text; other senders are ignored.
    /// </summary>
    protected Task PinTextBoxOnEnterKeyDown(object? args)
    {
        if (args is not STextBox textBox) return Task.CompletedTask;

        return ExecuteLogin(textBox.Value);
    }

    /// <summary>
    /// Focuses the PIN box when it first renders or after a failed login, but only when the
    /// register waits for a cashier and no login is running.
    /// </summary>
    protected async Task PinTextBoxAfterRender(bool firstRender)
    {
        if (_disposed)
        {
            return;
        }

        if (IsLoaderVisible)
        {
            return;
        }

        if (ViewModel.CurrentState != RegisterState.CashierContextRequired)
        {
            return;
        }

        // The restore flag is cleared only once the box reference exists, so a render without the
        // box keeps the request for a later render.
        if (firstRender || _restoreLoginFocus)
        {
            if (PinTextBoxRef != null)
            {
                _restoreLoginFocus = false;
                await PinTextBoxRef.Focus();
            }
        }
    }
    #endregion Load

    #region Display Methods
    /// <summary>
    /// Method for the initialization of the View Model
    /// </summary>

    private Task InitializeViewModel(
        ICodeTableCacheService codeTableCacheService,
        IMapper mapper,
        MediatR.IMediator mediator,
        IDocumentCalculationService<InvoiceItemDto> invoiceCalculationService,
        IDocumentCalculationService<DeliveryNoteItemDto> deliveryNoteCalculationService,
        IPosDialogService posDialogs,
        IFiscalizationService fiscalService,
        IPricelistService PricelistService,
        IEmailService emailService)
    {
        return ViewModel.Initalize(
            this.RegisterNavigationContainer,
            this.RegisterPortraitNavigationContainer,
            codeTableCacheService,
            mediator,
            invoiceCalculationService,
            deliveryNoteCalculationService,
            mapper,
            posDialogs,
            fiscalService,
            PaymentMethodService,
            InvoiceService,
            PricelistService,
            PosParameterService,
            PrintService,
            LayoutService,
            ScreenLayoutService,
            PosDialogService,
            InputService,
            DialogService,
            DialogProxyService,
            DisplayService,
            FURSNumberStatusProvider,
            TerminalService,
            NavigationManager,
            PageService,
            ParameterLoader,
            JS,
            ImportBackendDataService,
            Logger,
            EnumLoc,
            emailService,
            InvoiceRecalculationService,
            this.LogoutState
            );
    }

    /// <summary>
    /// Menu item click callback method
    /// </summary>
    protected async Task RegisterNavigationMenuItemCallback(EventArgsWithCancel<RegisterMenuItem> menuItem)
    {
        // Items that carry a portrait state skip the id dispatch and are handled only by the
        // invoice view model call below.
        if (menuItem.Data?.PortraitState is null)
        {
            switch (menuItem.Data?.Id)
            {
                case "miSaleOfGoods":
                    await SaleOfGoodsClicked(menuItem);
                    break;
                case "miIssuedInvoices":
                    await IssuedInvoicesClicked(menuItem);
                    break;
                case "miIssuedDeliveryNotes":
                    await IssuedDeliveryNotesClicked(menuItem);
                    break;
                case "miDeliveryNoteFinish":
                    await DeliveryNoteFinishClicked(menuItem);
                    break;
                case "miSynchronize":
                    await SynchronizeClicked(menuItem);
                    break;
                case "miSettings":
                    await RegisterSettingsClicked(menuItem);
                    break;
                case "miRegisterFinish":
                    await RegisterFinishClicked(menuItem);
                    break;
                case "miReports":
                    await RegisterReportsClicked(menuItem);
                    break;
                case "miLogout":
                    await CashierLogoutClicked(menuItem);
                    break;
            }
        }

        // Runs for every click, including canceled ones and unknown ids.
        await (ViewModel.InvoiceViewModel?.ProcessAfterMenuClicked(menuItem.Data) ?? Task.CompletedTask);

        // The lock is kept while finishing or editing a delivery note, unless the item is logout;
        // a canceled click never releases it.
        var cancelIssuedDocument = RegisterStateViewModel.RegisterState != RegisterInvoiceState.FinishDeliveryNote && RegisterStateViewModel.RegisterState != RegisterInvoiceState.EditingDeliveryNote;

        if (!menuItem.Canceled && (cancelIssuedDocument || menuItem.Data?.Id == "miLogout"))
            await (ViewModel.DeliveryNoteViewModel?.ReleaseDeliveryNoteEditingLock() ?? Task.CompletedTask);
    }

    /// <summary>
    /// Prepares a full synchronization on the invoice view model before switching to the
    /// running-synchronization state; does nothing without an invoice view model.
    /// </summary>
    protected Task SynchronizeClicked(EventArgsWithCancel<RegisterMenuItem> a)
    {
        var vm = ViewModel.InvoiceViewModel;

        if (vm is null) return Task.CompletedTask;

        vm.PrepareFullSynchronization();

        return vm.GoToState(RegisterInvoiceState.SynchronizationRunning);
    }

    /// <summary>
    /// The state-switch handlers below all depend on the invoice view model, and do nothing when it
    /// is null.
    /// </summary>
    protected Task RegisterFinishClicked(EventArgsWithCancel<RegisterMenuItem> a)
    {
        return ViewModel.InvoiceViewModel?.GoToState(RegisterInvoiceState.FinishRegister) ?? Task.CompletedTask;
    }

    protected Task RegisterReportsClicked(EventArgsWithCancel<RegisterMenuItem> a)
    {
        return ViewModel.InvoiceViewModel?.GoToState(RegisterInvoiceState.RegisterReports) ?? Task.CompletedTask;
    }

    protected Task RegisterSettingsClicked(EventArgsWithCancel<RegisterMenuItem> a)
    {
        return ViewModel.InvoiceViewModel?.GoToState(RegisterInvoiceState.RegisterSettings, true) ?? Task.CompletedTask;
    }

    protected Task DeliveryNoteFinishClicked(EventArgsWithCancel<RegisterMenuItem> a)
    {
        return ViewModel.InvoiceViewModel?.GoToState(RegisterInvoiceState.FinishDeliveryNote, true) ?? Task.CompletedTask;
    }


    /// <summary>
    /// Logs the cashier out: in portrait mode a confirmation comes first, and a declined
    /// confirmation or a failed logout marks the menu click canceled so the caller keeps the
    /// editing lock.
    /// </summary>
    protected async Task CashierLogoutClicked(EventArgsWithCancel<RegisterMenuItem> menuItem)
    {
        if (ScreenLayoutService.Mode == ScreenMode.Portrait)
        {
            var confirmed = await FlexibleDialogService.ShowConfirmCancelMessageBox(
                Loc.GetRegisterNavigationLogoutDialogTitle(),
                Loc.GetRegisterNavigationLogoutPrompt());

            // A dialog closed without an answer gives null, which GetValueOrDefault treats as a
            // refusal.
            if (!confirmed.GetValueOrDefault())
            {
                menuItem.Canceled = true;
                return;
            }
        }


        // Saved before logout so the view model can be told which register state was active when
        // the cashier left.
        LogoutState = RegisterStateViewModel.RegisterState;
        if (!RegisterLoginService.Logout())
        {
            menuItem.Canceled = true;
            return;
        }

        // An open invoice draft with no items is discarded, so an empty document is not left
        // behind after logout.
        if (ViewModel.InvoiceViewModel?.Document is not null && ViewModel.InvoiceViewModel.Document.Items.Count == 0)
        {
            ViewModel.InvoiceViewModel.DiscardDraftDocument(ViewModel.InvoiceViewModel.Document.Id, true,
                changeState: true);
        }

        var state = await RegisterLoginService.RequestState();
        ViewModel.CurrentState = state.state;

        if (!string.IsNullOrEmpty(state.errorTitle) ||
        !string.IsNullOrEmpty(state.errorMessage))
        {
            await DialogService.ShowMessageBox(state.errorTitle, state.errorMessage);
        }

        // After logout the state is requested again and the app navigates back to the register
        // page, which then shows the login screen for that state.
        Navigation.NavigateTo("/register");
    }

    protected Task IssuedInvoicesClicked(EventArgsWithCancel<RegisterMenuItem> a)
    {
        return ViewModel.InvoiceViewModel?.GoToState(RegisterInvoiceState.InvoiceHistory) ?? Task.CompletedTask;
    }

    protected Task IssuedDeliveryNotesClicked(EventArgsWithCancel<RegisterMenuItem> a)
    {
        return ViewModel.InvoiceViewModel?.GoToState(RegisterInvoiceState.ViewingDeliveryNote) ?? Task.CompletedTask;
    }

    protected Task SaleOfGoodsClicked(EventArgsWithCancel<RegisterMenuItem> a)
    {
        return ViewModel.InvoiceViewModel?.GoToState(RegisterInvoiceState.SaleOfGoods, true) ?? Task.CompletedTask;
    }
    #endregion Display Methods

    #region Setup
    /// <summary>
    /// Called when setup completes: reloads the register state, shows any error, then starts the
    /// warmup.
    /// </summary>
    protected async Task OnSetupFinished()
    {
        var state = await RegisterLoginService.RequestState();
        ViewModel.CurrentState = state.state;

        if (!string.IsNullOrEmpty(state.errorTitle) ||
            !string.IsNullOrEmpty(state.errorMessage))
        {
            await DialogService.ShowMessageBox(state.errorTitle, state.errorMessage);
        }

        WarmupStart();
    }

    protected Task OnSetupError(Exception e)
    {
        return Task.CompletedTask;
    }

    protected Task OnLanguageChanged()
    {
        return InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Skips the printer fix, stores the state the login service returns, and starts the warmup.
    /// </summary>
    protected async Task OnPrinterFix()
    {
        ViewModel.CurrentState = await RegisterLoginService.SkipPrinterFix();

        WarmupStart();
    }

    /// <summary>
    /// Starts the background preload: view model initialization, layout warmup, code table warmup
    /// and view model warmup; its completion is signalled through PreloadTaskResultWrapper.
    /// </summary>
    private void WarmupStart()
    {
        WarmupStarted = true;

        // Any failure of the preload is added to the backend sync errors and triggers a re-render;
        // a run that finishes without an exception changes nothing here. Each call replaces the
        // previous handler.
        PreloadTaskResultWrapper.OnFinished = async (e) =>
        {
            if (e is not null)
            {
                BackendDataService.SyncResult.Errors.Add(
                    new ErrorDescription{
                        Error = e.Message,
                        Exception = e
                    });

                await InvokeAsync(StateHasChanged);
            }
        };

        TaskHelper.ExecuteTask(async cancellationToken =>
        {
            var initTask = InitializeViewModel(CodeTableCacheService, Mapper, Mediator, InvoiceCalculationService,
                DeliveryNoteCalculationService, PosDialogs, FiscalService, PricelistService, EmailService);
            // u postojećim rješenju je Warmup isto tu

            LayoutService.Warmup();

            // Code table warmup runs alongside view model initialization; ViewModel.Warmup starts
            // only after initialization is done, and the last render waits for both warmups.
            var codeTables = CodeTableCacheService.WarmUpAsync();
            await initTask;

            var warmupTask = ViewModel.Warmup();

            await Task.WhenAll(codeTables, warmupTask);

            await InvokeAsync(StateHasChanged);
        }, PreloadTaskResultWrapper);
    }
    #endregion Setup

    private ValueTask CheckFromState(LocationChangingContext context)
    {
        return ValueTask.CompletedTask;
    }

    #region Shortcut methods

    /// <summary>
    /// Handles each key-down from the hot-key library: ignored while logging in or for bare
    /// modifier keys, catches the admin combinations, then publishes the key as a Shortcut to the
    /// hot-key context.
    /// </summary>
    private void HotKeys_OnKeyDown(object? sender, HotKeyDownEventArgs e)
    {
        if (IsLoaderVisible)
            return;

        if (e.Key == Key.Control || e.Key == Key.Alt || e.Key == Key.Shift || e.Key == Key.Meta)
            return;

        // Ctrl+F4 opens the database viewer and returns, so this combination is never published as
        // a shortcut.
        if (e.Key == Key.F4 && e.Modifiers == ModCode.Ctrl)
        {
            _ = InvokeAsync(OpenDatabaseViewer);
            return;
        }
        //Provjera inspect/consola/dev tool
        else if (e.Key == Key.I || e.Key == Key.C)
        {
            if (e.Modifiers == (ModCode.Ctrl | ModCode.Shift))
            {
                _ = OpenDevTools();
            }
        }

        // Shortcut subscribers receive the key, code and modifiers; the modifier flags are
        // converted by a direct cast, so the two ModCode enums must keep matching values.
        HotKeyContext.Subject.OnNext(new Shortcut
        {
            Code = new ShortcutCode(e.Code),
            Key = new ShortcutKey(e.Key),
            Modifier = (miteRen.Common.Enumerations.Shortcut.ModCode)e.Modifiers,
        });

        if (ViewModel != null && !ViewModel.ShortcutAsText)
        {
            if (e.Key == Key.Alt)
            {
                if (lastKeyPress == null || lastKeyPress != Key.Alt)
                {
                    // zadnja stisnuta tipka nije se poklapa sa sljedecom, ide na prikaz stisnutih tipki
                }
                else if (lastKeyPressTime != null)
                {
                    TimeSpan? deltaTime = DateTime.Now - lastKeyPressTime;
                    // Ukoliko vrijeme između dvije stisnute tipke je manje od 100ms, ne prouzrokuje promjene nakon OnKeyStateChanged metode
                    TimeSpan interval = TimeSpan.FromMilliseconds(100);
                    if (deltaTime <= interval)
                    {
                        return;
                    }
                }
            }

            if (e.Key == Key.Alt)
            {
                Shortcut.Show();
                InvokeAsync(StateHasChanged);
            }
            else
            {
                // Any other key hides the shortcut overlay and re-renders.
                Shortcut.Hide();
                InvokeAsync(StateHasChanged);
            }

        }

        // PostamIme prethodne i vrijeme
        lastKeyPress = new Key(e.Key);
        // The key and its time are kept for the 100 ms comparison on the next press.
        lastKeyPressTime = DateTime.Now;
    }

    /// <summary>
    /// Asks for admin authorization in a 350 px dialog and, only when it is confirmed with a true
    /// result, grants database access and navigates to the support database page.
    /// </summary>
    private async Task OpenDatabaseViewer()
    {
        var dialog = await DialogService.Show<AdminModeAuthorizationDialogContent>(Loc.GetDatabaseViewerTitle(), _ => { }, options =>
        {
            options.EnterConfirms = true;
            options.AddConfirmCancelButton();
            options.Width = "350px";

        }).Result;

        // Canceling, closing, or a result that is not a true bool all leave without granting
        // access.
        if (dialog?.HasConfirmed != true || dialog.Data is not bool dataResult || !dataResult)
        {
            return;
        }

        DatabaseAccess.GrantAfterAuthorization();
        NavigationManager.NavigateTo("/support/database");
    }

    /// <summary>
    /// Uses the same authorization dialog and, when granted, asks the first window's page of the
    /// MAUI application to open its dev tools window.
    /// </summary>
    private async Task OpenDevTools()
    {
        var result = await DialogService.Show<AdminModeAuthorizationDialogContent>(Loc.GetAdminPanelDialogTitle(), param =>
        {
        }, opt =>
        {
            opt.EnterConfirms = true;
            opt.AddConfirmCancelButton();
            opt.Width = "350px";

        }).Result;

        if (result != null && result.HasConfirmed && result.Data is bool authorized && authorized)
        {
            // open devtools
            var page = global::Microsoft.Maui.Controls.Application.Current?.Windows[0].Page;
            if (page != null)
            {
                ((MainPage)page).TryOpenDevToolsWindow();
            }
        }
    }

    /// <summary>
    /// Called from the page script on a window click; hides the shortcut overlay only when it is
    /// visible, so other clicks cost no render.
    /// </summary>
    [JSInvokable]
    public Task OnClickWindowEvent()
    {
        if (Shortcut?.Visible != true)
            return Task.CompletedTask;

        Shortcut.Hide();
        return InvokeAsync(StateHasChanged);
    }
    #endregion

    /// <summary>
    /// Called from the page script: releases the delivery note editing lock, then logs the cashier
    /// out; it neither checks the logout result nor requests a new state or navigates.
    /// </summary>
    [JSInvokable]
    public async Task LogoutCashier()
    {
        await (ViewModel.DeliveryNoteViewModel?.ReleaseDeliveryNoteEditingLock() ?? Task.CompletedTask);
        RegisterLoginService.Logout();
    }

    /// <summary>
    /// Completion signal shared by WarmupStart, which runs the preload through it, and
    /// ExecuteLogin, which awaits its Completion.
    /// </summary>
    private readonly TaskResultWrapper PreloadTaskResultWrapper = new(false);

    /// <summary>
    /// Executes application specific logic when this instance is being disposed
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // Repeated calls return at once; setting the flag first also stops pending render and
        // login continuations.
        if (_disposed)
        {
            return;
        }

        _disposed = true;

        _navLockerDispose?.Dispose();
        HotKeys.KeyDown -= HotKeys_OnKeyDown;

        if (_registerActionContainer != null)
        {
            HotKeyContext.Remove(_registerActionContainer);
        }

        if (_globalActionContainer != null)
        {
            HotKeyContext.Remove(_globalActionContainer);
        }

        try
        {
            // Sends a single null argument so the script drops its reference to this instance; the
            // finally block still disposes the .NET reference and the hot-key context if this call
            // throws.
            await JS.InvokeVoidAsync("SetRegisterInstance", new object[] { null! });
        }
        finally
        {
            _registerReference?.Dispose();

            if (HotKeysContext != null)
            {
                await HotKeysContext.DisposeAsync();
            }

            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// Register state saved at logout and handed to the view model during initialization; sale of
    /// goods until the first logout.
    /// </summary>
    private RegisterInvoiceState LogoutState { get; set; } = RegisterInvoiceState.SaleOfGoods;
}
