/*
 * Keeps the register's current screen state as two static enums shared by every instance: a
 * landscape RegisterInvoiceState and a portrait RegisterPortraitState. The GoToState overloads and
 * the protected SetState methods write one enum and derive the other through MapToPortraitState or
 * MapToLandscapeState. The GoToState overloads then optionally await a callback that receives the
 * previous and new pair. The static Is… properties classify the current mode from the landscape
 * state alone. Each instance supplies dialog, localization and page services, plus the logger that
 * records every landscape change.
 */
using miteRen.Common.UI.Services.Dialog;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Presentation.Client.Services.Page;
using miteRen.Core.Application.Client.Common;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Logger.Interfaces;
using miteRen.Common.Enumerations;

namespace miteRen.Presentation.Client.Model.Register;

public class RegisterStateViewModel
{
    #region Variables

    /// <summary>
    /// Static, but each new instance assigns it, so the logger used by the static RegisterState
    /// setter belongs to the most recently constructed instance. A RegisterState set before any
    /// instance exists is not logged.
    /// </summary>
    private static ILogger Logger = null;

    public RegisterStateViewModel(ISDialogService dialogService, ClientLocalizer loc, IPageService pageService, ILogger logger)
    {
        DialogService = dialogService;
        Loc = loc;
        PageService = pageService;
        Logger = logger;
    }

    public ISDialogService DialogService { get; init; }

    public ClientLocalizer Loc { get; init; }
    
    public IPageService PageService { get; init; }

    /// <summary>
    /// Both state fields are static, so all instances and the static overload read and write the
    /// same pair. The pair starts as Invoice/Invoice.
    /// </summary>
    private static RegisterPortraitState registerPortraitState = RegisterPortraitState.Invoice;
    public static RegisterPortraitState RegisterPortraitState
    {
        get { return registerPortraitState; }
        set { registerPortraitState = value; }
    }

    private static RegisterInvoiceState registerState = RegisterInvoiceState.Invoice; 
    public static RegisterInvoiceState RegisterState 
    { 
        get
        {
            return registerState;
        }
        private set
        {
            registerState = value;
            // Every assignment is logged, including one that repeats the current value.
            Logger?.AddToLog("Register state", $"{registerState}", LogType.Info);
        }
    }
    #endregion

    #region GoToState Methods

    /// <summary>
    /// Invoke with actions for new RegisterState
    /// </summary>
    public Func<RegisterStateChanged, Task>? StateChangedAction { get; set; }

    /// <summary>
    /// This is the landscape-driven transition. The new landscape state is stored and the portrait
    /// state is derived from it before StateChangedAction is awaited, so the callback already sees
    /// the new static values. If the callback throws, the exception propagates but the state change
    /// remains. This overload is virtual, unlike the other overloads. It returns true whenever it
    /// completes.
    /// </summary>
    public virtual async Task<bool> GoToState(RegisterInvoiceState state, bool invokeStateChanged = true, Dictionary<string, object>? parameters = null)
    {
        // Update LocalState
        var previousState = RegisterState;
        RegisterState = state;

        var previousPortraitState = RegisterPortraitState;
        // For example, Products maps to ProductsPortrait, while InvoiceEdit or DeliveryNote have
        // no case and fall back to the Invoice portrait.
        RegisterPortraitState = MapToPortraitState(state);

        // Invoke state has changed
        if (invokeStateChanged && this.StateChangedAction is not null)
        {
            await this.StateChangedAction(new RegisterStateChanged()
            {
                PreviousState = previousState,
                State = state,
                PortaitState = RegisterPortraitState,
                PreviousPortraitState = previousPortraitState,
                Params = parameters
            });
        }

        return await Task.FromResult(true);
    }
    /// <summary>
    /// This is the portrait-driven transition. The given portrait state is kept exactly and only
    /// the landscape state is derived. For example, SettingsPrinter2 stays as set while the
    /// landscape state becomes Settings.
    /// </summary>
    public async Task<bool> GoToState(RegisterPortraitState state, bool invokeStateChanged = true, Dictionary<string, object>? parameters = null)
    {
        // Update LocalState
        var previousState = RegisterPortraitState;
        RegisterPortraitState = state;

        var previousLandscapeState = RegisterState;
        // InvoicePreview is special-cased to keep the previous landscape state, because
        // MapToLandscapeState alone would send it to Invoice through its fallback. For example,
        // going from Payments to InvoicePreview leaves RegisterState at Payments. The callback
        // then gets Payments as both the previous and the new landscape state.
        RegisterState = state == RegisterPortraitState.InvoicePreview ? previousLandscapeState : MapToLandscapeState(state);

        // Invoke state has changed
        if (invokeStateChanged && this.StateChangedAction is not null)
        {
            await this.StateChangedAction(new RegisterStateChanged()
            {
                PreviousState = previousLandscapeState,
                State = RegisterState,
                PortaitState = state,
                PreviousPortraitState = previousState,
                Params = parameters
            });
        }

        return await Task.FromResult(true);
    }
    /// <summary>
    /// This behaves like the first landscape overload but awaits the passed stateChangedAction
    /// instead of the StateChangedAction property. A null callback simply skips notification.
    /// </summary>
    public async Task<bool> GoToState(RegisterInvoiceState state, Func<RegisterStateChanged, Task>? stateChangedAction, bool invokeStateChanged = true, Dictionary<string, object>? parameters = null)
    {
        // Update LocalState
        var previousState = RegisterState;
        RegisterState = state;

        var previousPortraitState = RegisterPortraitState;
        RegisterPortraitState = MapToPortraitState(state);

        // Invoke state has changed
        if (invokeStateChanged && stateChangedAction is not null)
        {
            await stateChangedAction(new RegisterStateChanged()
            {
                PreviousState = previousState,
                State = state,
                PortaitState = RegisterPortraitState,
                PreviousPortraitState = previousPortraitState,
                Params = parameters
            });
        }

        return await Task.FromResult(true);
    }
    /// <summary>
    /// This static portrait overload needs no instance, so callers can change the shared state and
    /// notify through their own callback without a RegisterStateViewModel.
    /// </summary>
    public static async Task<bool> GoToState(RegisterPortraitState state, Func<RegisterStateChanged, Task>? stateChangedAction, bool invokeStateChanged = true, Dictionary<string, object>? parameters = null)
    {
        // Update LocalState
        var previousState = RegisterPortraitState;
        RegisterPortraitState = state;

        var previousLandscapeState = RegisterState;
        RegisterState = state == RegisterPortraitState.InvoicePreview ? previousLandscapeState : MapToLandscapeState(state);

        // Invoke state has changed
        if (invokeStateChanged && stateChangedAction is not null)
        {
            await stateChangedAction(new RegisterStateChanged()
            {
                PreviousState = previousLandscapeState,
                State = RegisterState,
                PortaitState = state,
                PreviousPortraitState = previousState,
                Params = parameters
            });
        }

        return await Task.FromResult(true);
    }
    #endregion

    #region Set State Methods (Static)

    /// <summary>
    /// Sets RegisterState and automatically derives corresponding RegisterPortraitState
    /// </summary>
    /// <param name="newState">New landscape state</param>
    protected static void SetState(RegisterInvoiceState newState)
    {
        // Unlike GoToState, no callback runs here. The only side effect beyond the two assignments
        // is the log entry from the RegisterState setter.
        RegisterState = newState;
        RegisterPortraitState = MapToPortraitState(newState);
    }

    /// <summary>
    /// Sets RegisterPortraitState and automatically derives corresponding RegisterState
    /// </summary>
    /// <param name="newState">New portrait state</param>
    protected static void SetState(RegisterPortraitState newState)
    {
        // There is no InvoicePreview special case here, so SetState(InvoicePreview) resets the
        // landscape state to Invoice.
        RegisterPortraitState = newState;
        RegisterState = MapToLandscapeState(newState);
    }
    #endregion

    #region State Mapping Methods

    /// <summary>
    /// Maps RegisterInvoiceState to corresponding RegisterPortraitState.
    /// Falls back to Invoice entry point if no exact portrait equivalent exists.
    /// </summary>
    /// <param name="landscapeState">Landscape state</param>
    /// <returns>Corresponding portrait state</returns>
    private static RegisterPortraitState MapToPortraitState(RegisterInvoiceState landscapeState)
    {
        // The mapping is many-to-one toward Invoice. Any landscape state without its own case,
        // such as DeliveryNote or ManualPayment, yields the Invoice portrait. So mapping landscape
        // to portrait and back can lose the original landscape state.
        return landscapeState switch
        {
            // Invoice-related states → Invoice entry point
            RegisterInvoiceState.Invoice           => RegisterPortraitState.Invoice,           // Invoice mode

            // Payments state → Payments entry point
            RegisterInvoiceState.Payments          => RegisterPortraitState.Payments,

            // Products state → Products portrait mode
            RegisterInvoiceState.Products          => RegisterPortraitState.ProductsPortrait,

            // Search state → Search entry point
            RegisterInvoiceState.Search            => RegisterPortraitState.Search,

            // Cash desk states → Appropriate entry points
            RegisterInvoiceState.CashDeskTransaction => RegisterPortraitState.CashDeskTransaction,
            RegisterInvoiceState.CashDeskClosing   => RegisterPortraitState.CashDeskClosing,

            // Settings state → Settings entry point
            RegisterInvoiceState.Settings          => RegisterPortraitState.Settings,

            // Technical correction edit → Invoice portrait editing
            RegisterInvoiceState.TechnicalCorrectionEdit => RegisterPortraitState.InvoiceEditPortrait,

            _ => RegisterPortraitState.Invoice  // Fallback to Invoice entry point
        };
    }

    /// <summary>
    /// Maps RegisterPortraitState to corresponding RegisterInvoiceState.
    /// Note: Not all portrait states have landscape equivalents.
    /// </summary>
    /// <param name="portraitState">Portrait state</param>
    /// <returns>Corresponding landscape state, defaults to Invoice if no equivalent found</returns>
    private static RegisterInvoiceState MapToLandscapeState(RegisterPortraitState portraitState)
    {
        // This mapping is also many-to-one. The six settings portraits all give Settings, and
        // Settings maps back only to the plain Settings portrait, so the settings sub-page cannot
        // be recovered from the landscape state.
        return portraitState switch
        {
            // Portrait invoice states → Invoice
            RegisterPortraitState.Invoice           => RegisterInvoiceState.Invoice,
            RegisterPortraitState.InvoicePreviewModal => RegisterInvoiceState.Invoice,
            RegisterPortraitState.InvoicePreviewPrintReport => RegisterInvoiceState.Invoice,
            RegisterPortraitState.TechnicalCorrection => RegisterInvoiceState.Invoice,
            RegisterPortraitState.TechnicalCorrectionSearch => RegisterInvoiceState.Invoice,
            RegisterPortraitState.TechnicalCorrectionProducts => RegisterInvoiceState.Invoice,
            RegisterPortraitState.TechnicalCorrectionMenu => RegisterInvoiceState.Invoice,
            RegisterPortraitState.InvoicePortrait   => RegisterInvoiceState.Invoice,

            // Portrait payment states → Payments
            RegisterPortraitState.Payments          => RegisterInvoiceState.Payments,
            RegisterPortraitState.ManualPayment     => RegisterInvoiceState.Payments,

            // Portrait products state → Products
            RegisterPortraitState.ProductsPortrait  => RegisterInvoiceState.Products,

            // Portrait search states → Search
            RegisterPortraitState.Search                    => RegisterInvoiceState.Search,
            RegisterPortraitState.SearchProductInBarcode    => RegisterInvoiceState.Search,
            RegisterPortraitState.SearchProductInNoBarcode  => RegisterInvoiceState.Search,
            RegisterPortraitState.SearchProductInTable      => RegisterInvoiceState.Search,

            // Portrait cash desk states → cash desk states
            RegisterPortraitState.CashDeskTransaction => RegisterInvoiceState.CashDeskTransaction,
            RegisterPortraitState.CashDeskClosing     => RegisterInvoiceState.CashDeskClosing,

            // Portrait edit state → TechnicalCorrectionEdit
            RegisterPortraitState.InvoiceEditPortrait     => RegisterInvoiceState.TechnicalCorrectionEdit,

            // Portrait settings states → Settings
            RegisterPortraitState.Settings                  => RegisterInvoiceState.Settings,
            RegisterPortraitState.SettingsPublicDisplay     => RegisterInvoiceState.Settings,
            RegisterPortraitState.SettingsPrinter           => RegisterInvoiceState.Settings,
            RegisterPortraitState.SettingsPrinter2          => RegisterInvoiceState.Settings,
            RegisterPortraitState.SettingsPrinter3          => RegisterInvoiceState.Settings,
            RegisterPortraitState.SettingsPrinter4          => RegisterInvoiceState.Settings,

            _ => RegisterInvoiceState.Invoice  // Fallback to Invoice for unmapped states or if PortaitState is InvoicePreview
        };
    }
    #endregion

    #region State Check Properties (Static)

    /// <summary>
    /// These checks read RegisterState only. MapToLandscapeState never produces InvoiceEdit,
    /// DeliveryNoteEdit or CompoundEditParentInvoice. This check and the similar ones below become
    /// true only after such a value is set directly, through a landscape GoToState or SetState, or
    /// is kept across an InvoicePreview transition.
    /// </summary>
    public static bool IsCompoundEdit
    {
        get { 
            return RegisterState == RegisterInvoiceState.InvoiceEdit 
                || RegisterState == RegisterInvoiceState.CompoundEditParentInvoice
                || RegisterState == RegisterInvoiceState.DeliveryNoteEdit; 
        }
    }

    /// <summary>
    /// CompoundEditParentInvoice makes both this property and IsCompoundEdit true at the same time.
    /// </summary>
    public static bool IsTechnicalCorrection
    {
        get
        {
            return RegisterState == RegisterInvoiceState.TechnicalCorrection
                || RegisterState == RegisterInvoiceState.CompoundEditParentInvoice
                || RegisterState == RegisterInvoiceState.ManualPayment;
        }
    }
    /// <summary>
    /// ManualPayment counts here as well, so it satisfies both IsPayments and
    /// IsTechnicalCorrection.
    /// </summary>
    public static bool IsPayments
    {
        get { return RegisterState == RegisterInvoiceState.ManualPayment || RegisterState == RegisterInvoiceState.Payments; }
    }
    /// <summary>
    /// This is the same set as IsInvoiceState without InvoicePortrait.
    /// </summary>
    public static bool IsReadyToEdit
    {
        get {
            return RegisterState == RegisterInvoiceState.Invoice ||
                RegisterState == RegisterInvoiceState.Products ||
                RegisterState == RegisterInvoiceState.InvoiceEdit; }
    }

    public static bool IsInvoiceState
    {
        get { return RegisterState == RegisterInvoiceState.Invoice || 
                RegisterState == RegisterInvoiceState.Products || 
                RegisterState == RegisterInvoiceState.InvoicePortrait ||
                RegisterState == RegisterInvoiceState.InvoiceEdit; }
    }

    /// <summary>
    /// None of these three values has a case in MapToPortraitState. When one is set through a
    /// landscape GoToState or SetState, the portrait state reads Invoice.
    /// </summary>
    public static bool IsDeliveryNoteState
    {
        get
        {
            return RegisterState == RegisterInvoiceState.DeliveryNote ||
                RegisterState == RegisterInvoiceState.DeliveryNoteProducts ||
                RegisterState == RegisterInvoiceState.DeliveryNotePortrait;
        }
    }

    
    #endregion
}
