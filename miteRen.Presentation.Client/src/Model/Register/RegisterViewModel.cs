/*
 * Builds and wires the register screen's two document view models, one for invoices and one for
 * delivery notes, and keeps the shared screen settings: zoom, shortcut text and POS terminal
 * status. Initalize must run first. It stores the navigation containers, creates both view models
 * with StateChangedAction callbacks and customer display hooks, reloads price lists in parallel,
 * checks the terminal and loads the zoom parameter. When either child model changes state, its
 * callback switches the customer display mode, gives the Register action container the matching
 * view model and refreshes the navigation containers. ReloadRegisterState and Warmup are later
 * entry points that use the models built here.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using miteRen.Common;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Interfaces.Actions;
using miteRen.Common.Localization.Services;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.Parameter.Queries;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Infrastructure.Client.Services.Invoice;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.CustomerDisplay;
using miteRen.Presentation.Client.Services.Dialog;
using miteRen.Presentation.Client.Services.Page;
using miteRen.Presentation.Client.Shared.Components.Print;
using miteRen.Presentation.Client.Shared.Components.Register;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace miteRen.Presentation.Client.Model.Register;

/// <summary>
/// Holds no document data of its own. Document state lives in InvoiceViewModel and
/// DeliveryNoteViewModel, and both stay null until Initalize has run.
/// </summary>
public class RegisterViewModel
{
	private RegisterNavigationContainer registerNavigationContainer;

	private RegisterPortraitNavigationContainer registerPortraitNavigationContainer;

	private decimal displayZoom;

	/// <summary>
	/// Used only by DisplayZoomValue, so the text always uses a comma separator whatever the
	/// current culture is.
	/// </summary>
	private readonly NumberFormatInfo DecimalFormat = new NumberFormatInfo
	{
		NumberDecimalSeparator = ","
	};

	/// <summary>
	/// IsToolbarVisible is true only in these four portrait states; every other portrait state
	/// hides the toolbar.
	/// </summary>
	private readonly RegisterPortraitState[] allowedToolbarStates = new RegisterPortraitState[4]
	{
		RegisterPortraitState.ProductCategories,
		RegisterPortraitState.StatisticsMenu,
		RegisterPortraitState.SettingsMenu,
		RegisterPortraitState.UserMenu
	};

	/// <summary>
	/// Written by ReloadRegisterState from the state the login service reports.
	/// </summary>
	public RegisterState CurrentState { get; set; }

	/// <summary>
	/// Re-render callback supplied by the hosting component; ReloadRegisterState skips it when it
	/// is null.
	/// </summary>
	public Func<Task>? StateHasChanged { get; set; }

	public RegisterInvoiceViewModel InvoiceViewModel { get; private set; }

	public miteRen.Presentation.Client.Model.Register.DeliveryNote.RegisterDeliveryNoteViewModel DeliveryNoteViewModel { get; private set; }

	/// <summary>
	/// The setter forwards the container to each child view model that already exists. On the first
	/// Initalize call both children are still null, so the forward is skipped there and only the
	/// backing field is set.
	/// </summary>
	public RegisterNavigationContainer RegisterNavigationContainer
	{
		get
		{
			return registerNavigationContainer;
		}
		set
		{
			registerNavigationContainer = value;
			if (InvoiceViewModel != null)
			{
				InvoiceViewModel.RegisterNavigationContainer = value;
			}
			if (DeliveryNoteViewModel != null)
			{
				DeliveryNoteViewModel.RegisterNavigationContainer = value;
			}
		}
	}

	/// <summary>
	/// Forwards to the child view models in the same way as the landscape container setter, and
	/// skips any child that is still null.
	/// </summary>
	public RegisterPortraitNavigationContainer RegisterPortraitNavigationContainer
	{
		get
		{
			return registerPortraitNavigationContainer;
		}
		set
		{
			registerPortraitNavigationContainer = value;
			if (InvoiceViewModel != null)
			{
				InvoiceViewModel.RegisterPortraitNavigationContainer = value;
			}
			if (DeliveryNoteViewModel != null)
			{
				DeliveryNoteViewModel.RegisterPortraitNavigationContainer = value;
			}
		}
	}

	/// <summary>
	/// Prefers the landscape container's print container. It falls back to the portrait one when
	/// the landscape container, or its PrintCont, is null.
	/// </summary>
	public PrintContainer? PrintContainer => RegisterNavigationContainer?.PrintCont ?? RegisterPortraitNavigationContainer?.PrintCont;

	public IMapper Mapper { get; init; }

	public ClientLocalizer Loc { get; init; }

	public CommonLocalizer CommonLoc { get; init; }

	public IParameterService ParameterService { get; init; }

	public IRegisterLoginService LoginService { get; init; }

	/// <summary>
	/// Not used directly here; it is handed to the RegisterInvoiceViewModel constructor.
	/// </summary>
	private IServiceScopeFactory ServiceScopeFactory { get; init; }

	/// <summary>
	/// Receives both child view models through Attach and controls what the customer-facing display
	/// shows, switched between invoice and delivery note mode by ActivateCustomerDisplayForState.
	/// </summary>
	private CustomerDisplayReceiptService CustomerDisplayReceiptService { get; init; }

	public IPosAppContext PosContext { get; init; }

	public IActionContainerProvider ActionContainerProvider { get; init; }

	public ISDialogService DialogService { get; init; }

	public FlexibleDialogService FlexibleDialogService { get; init; }

	public RegisterViewModel(IMapper mapper, ClientLocalizer loc, CommonLocalizer commonLoc, IParameterService parameterService,
		IRegisterLoginService loginService, IServiceScopeFactory serviceScopeFactory, CustomerDisplayReceiptService customerDisplayReceiptService,
		IPosAppContext posContext, IActionContainerProvider actionContainerProvider, ISDialogService dialogService, FlexibleDialogService flexibleDialogService)
	{
		Mapper = mapper;
		Loc = loc;
		CommonLoc = commonLoc;
		ParameterService = parameterService;
		LoginService = loginService;
		ServiceScopeFactory = serviceScopeFactory;
		CustomerDisplayReceiptService = customerDisplayReceiptService;
		PosContext = posContext;
		ActionContainerProvider = actionContainerProvider;
		DialogService = dialogService;
		FlexibleDialogService = flexibleDialogService;
	}

	public bool ShortcutAsText { get; set; }

	public ParameterDto? ShowRegisterTextParameter { get; set; }

	/// <summary>
	/// Lower and upper bounds for zoom. The DisplayZoom setter and the zoom loading in Initalize
	/// both clamp into this 0.8 to 2 range.
	/// </summary>
	private decimal MinZoom => 0.8m;

	private decimal MaxZoom => 2m;

	public ParameterDto? ZoomParameter { get; set; }

	/// <summary>
	/// The setter clamps its value. For example, 2.5 becomes 2, 0.5 becomes 0.8, and 1.2 stays as
	/// it is.
	/// </summary>
	public decimal DisplayZoom
	{
		get
		{
			return displayZoom;
		}
		set
		{
			displayZoom = Math.Max(MinZoom, Math.Min(value, MaxZoom));
		}
	}

	/// <summary>
	/// Decimal keeps its scale, so 1.5m gives "1,5" and 1.50m gives "1,50".
	/// </summary>
	public string DisplayZoomValue => displayZoom.ToString(DecimalFormat);

	/// <summary>
	/// Set only by the delegate started in Initalize, so it reads false until that connection check
	/// has finished.
	/// </summary>
	public bool PosTerminalConnected { get; private set; }

	public bool PosTerminalExists { get; private set; }

	/// <summary>
	/// Reads the portrait state from RegisterStateViewModel. For example, StatisticsMenu shows the
	/// toolbar, while any state outside allowedToolbarStates hides it.
	/// </summary>
	public bool IsToolbarVisible => allowedToolbarStates.Contains(RegisterStateViewModel.RegisterPortraitState);

	/// <summary>
	/// Steps run in a fixed order: containers first, then the invoice model, then the delivery note
	/// model, then terminal setup. The price list reload runs alongside all of these and is awaited
	/// just before any non-default start state is entered, so it has finished by then. Zoom is
	/// loaded last. If InitializeInvoiceModel throws, the delivery note model is never created.
	/// </summary>
	public async Task Initalize(RegisterNavigationContainer registerNavigationContainer, RegisterPortraitNavigationContainer registerPortraitNavigationContainer, ICodeTableCacheService codeTableCacheService, IMediator mediator, IDocumentCalculationService<miteRen.Common.DTOs.Document.Invoice.InvoiceItemDto> invoiceCalculationService, IDocumentCalculationService<miteRen.Common.DTOs.Document.DeliveryNote.DeliveryNoteItemDto> deliveryNoteCalculationService, IMapper mapper, miteRen.Presentation.Client.Services.Dialog.IPosDialogService posDialogs, IFiscalizationService fiscalService, IPaymentMethodService paymentMethodService, IInvoiceService invoiceService, IPricelistService PricelistService, IPosParameterService posParameterService, IPosPrintService printService, RegisterLayoutService layoutService, LayoutService screenLayoutService, miteRen.Presentation.Client.Services.Dialog.IPosDialogService posDialogService, miteRen.Presentation.Client.Services.IPosInputModeService inputService, ISDialogService dialogService, IDialogProxyService dialogProxyService, IPosDisplayService displayService, IFURSNumberStatusProvider fursNumberStatusProvider, miteRen.Core.Application.Client.Services.PosTerminal.IPosTerminalService terminalService, NavigationManager navigationManager, IPageService pageService, ICommonParametersLoader parametersLoader, IJSRuntime js, IImportBackendDataService backendDataService, ILogger logger, EnumLocalizer enumLoc, IEmailService emailService, InvoiceRecalculationService invoiceRecalculationService, RegisterInvoiceState startState = RegisterInvoiceState.Invoice)
	{
		RegisterNavigationContainer = registerNavigationContainer;
		RegisterPortraitNavigationContainer = registerPortraitNavigationContainer;
		// Initial value comes from the common parameters; other code may toggle it later through
		// the public setter.
		ShortcutAsText = parametersLoader.ShortcutsAlwaysVisible;
		// Started on the thread pool and not awaited until later, so the reload overlaps the model
		// construction below.
		Task priceListTask = Task.Run(() => PricelistService.ReloadData());
		await InitializeInvoiceModel(PosContext, codeTableCacheService, mediator, LoginService, invoiceCalculationService, posDialogs, fiscalService, paymentMethodService, invoiceService, ParameterService, posParameterService, printService, layoutService, screenLayoutService, posDialogService, inputService, dialogService, FlexibleDialogService, dialogProxyService, displayService, fursNumberStatusProvider, terminalService, navigationManager, pageService, parametersLoader, js, PricelistService, backendDataService, logger, enumLoc, emailService, invoiceRecalculationService);
		await InitializeDeliveryNoteModel(PosContext, codeTableCacheService, LoginService, mapper, mediator, PricelistService, posParameterService, ParameterService, parametersLoader, dialogService, posDialogService, deliveryNoteCalculationService, inputService, printService, navigationManager, js, logger, pageService, enumLoc, layoutService);
		// The terminal is set up before its existence is queried, and the connection check runs
		// only when a terminal exists.
		await terminalService.SetPOSTerminal();
		PosTerminalExists = await terminalService.HasPosTerminal();
		if (PosTerminalExists)
		{
			// Not awaited here. PosTerminalConnected is written whenever the delegate completes,
			// and the delegate ignores the cancellation token it is given.
			TaskHelper.ExecuteTask(async delegate(System.Threading.CancellationToken _)
			{
				PosTerminalConnected = await terminalService.PosTerminalConnected();
			});
		}
		await priceListTask;
		// Invoice is the default start state, so a jump happens only for other states and only if
		// the invoice model was created.
		if (InvoiceViewModel != null && startState != RegisterInvoiceState.Invoice)
		{
			await InvoiceViewModel.GoToState(startState, null);
		}
		// Zoom is looked up for the current cashier, business premise and device. The
		// null-conditional reads pass null when no cashier is logged in or no POS device is set.
		ZoomParameter = await ParameterService.GetParameterAsync(new GetParameterQuery
		{
			Name = "Zoom",
			UserId = LoginService.CurrentCashier?.Id,
			BusinessPremiseId = PosContext.CurrentPosDevice?.BusinessPremiseID,
			ElectronicDeviceId = PosContext.CurrentPosDevice?.ElectronicDeviceID
		});
		if (ZoomParameter != null)
		{
			NumberFormatInfo provider = new NumberFormatInfo
			{
				NumberDecimalSeparator = ","
			};
			// The parse result is not checked. A value that fails to parse leaves result at 0,
			// which the clamp below turns into 0.8, and a value of 3 becomes 2.
			decimal.TryParse(ZoomParameter.Value, NumberStyles.Any, provider, out var result);
			// Writes the backing field directly but applies the same clamp as the DisplayZoom
			// setter.
			displayZoom = Math.Max(MinZoom, Math.Min(result, MaxZoom));
		}
		else
		{
			// With no stored Zoom parameter, the screen uses a zoom of 1.
			displayZoom = 1m;
		}
	}

	/// <summary>
	/// Creates the invoice view model and wires its callbacks and customer display hooks, then
	/// reloads its parameters. It throws when the code table cache has no tile schema.
	/// </summary>
	private async Task InitializeInvoiceModel(IPosAppContext context, ICodeTableCacheService codeTableCacheService, IMediator mediator, IRegisterLoginService loginService, IDocumentCalculationService<miteRen.Common.DTOs.Document.Invoice.InvoiceItemDto> invoiceHelper, miteRen.Presentation.Client.Services.Dialog.IPosDialogService posDialogs, IFiscalizationService fiscalService, IPaymentMethodService paymentMethodService, IInvoiceService invoiceService, IParameterService parameterService, IPosParameterService posParameterService, IPosPrintService printService, RegisterLayoutService layoutService, LayoutService screenLayoutService, miteRen.Presentation.Client.Services.Dialog.IPosDialogService posDialogService, miteRen.Presentation.Client.Services.IPosInputModeService inputService, ISDialogService dialogService, FlexibleDialogService flexibleDialogService, IDialogProxyService dialogProxyService, IPosDisplayService displayService, IFURSNumberStatusProvider fursNumberStatusProvider, miteRen.Core.Application.Client.Services.PosTerminal.IPosTerminalService terminalService, NavigationManager navigationManager, IPageService pageService, ICommonParametersLoader parametersLoader, IJSRuntime js, IPricelistService PricelistService, IImportBackendDataService backendDataService, ILogger logger, EnumLocalizer enumLoc, IEmailService emailService, InvoiceRecalculationService invoiceRecalculationService)
	{
		InvoiceViewModel = new RegisterInvoiceViewModel(context, codeTableCacheService, Mapper, mediator, loginService, invoiceHelper, posDialogs, fiscalService, paymentMethodService, invoiceService, Loc, CommonLoc, PricelistService, parameterService, posParameterService, printService, layoutService, screenLayoutService, posDialogService, inputService, dialogService, flexibleDialogService, dialogProxyService, displayService, fursNumberStatusProvider, terminalService, navigationManager, pageService, parametersLoader, js, backendDataService, logger, enumLoc, emailService, invoiceRecalculationService, ServiceScopeFactory)
		{
			StateChangedAction = async delegate(RegisterStateChanged state)
			{
				ActivateCustomerDisplayForState(state.State);
				if (InvoiceViewModel != null)
				{
					// Assigned for every state, so a state change without params sets
					// InvoiceStateParameters to null.
					InvoiceViewModel.InvoiceStateParameters = state.Params;
				}
				if ((state.State == RegisterInvoiceState.Payment || state.State == RegisterInvoiceState.CreatingInvoiceFromAdvance) && state.Params != null)
				{
					// A missing "Item" key leaves value null, so the cast gives null and the
					// refresh is skipped. When the key is present, the value must be a
					// RegisterInvoiceItem.
					state.Params.TryGetValue("Item", out var value);
					RegisterInvoiceItem registerInvoiceItem = (RegisterInvoiceItem)value;
					if (InvoiceViewModel != null && registerInvoiceItem != null)
					{
						await InvoiceViewModel.RefreshRegisterState(registerInvoiceItem);
					}
				}
				else if ((state.State == RegisterInvoiceState.ShowPaymentCompleted || state.State == RegisterInvoiceState.Advance) && state.Params != null)
				{
					// Both key spellings are accepted, with lower case checked first. A missing
					// value, or one that is not a PaymentMethod, falls back to Card.
					object paymentMethodValue;
					if (!state.Params.TryGetValue("paymentMethod", out paymentMethodValue))
					{
						state.Params.TryGetValue("PaymentMethod", out paymentMethodValue);
					}
					if (InvoiceViewModel != null)
					{
						InvoiceViewModel.SelectedPaymentMethod = (paymentMethodValue is PaymentMethod paymentMethod) ? paymentMethod : PaymentMethod.Card;
					}
					// Each payment DTO is mapped into a row. A value that is not a List of
					// InvoicePaymentDto yields an empty row list, which empties both the payment
					// summary and the payment methods model. The same list object is passed to
					// both.
					if (state.Params.TryGetValue("payments", out var paymentsValue))
					{
						List<miteRen.Common.DTOs.Document.Invoice.InvoicePaymentDto> list = (paymentsValue as List<miteRen.Common.DTOs.Document.Invoice.InvoicePaymentDto>) ?? new List<miteRen.Common.DTOs.Document.Invoice.InvoicePaymentDto>();
						List<RegisterInvoicePayment> rows = new List<RegisterInvoicePayment>();
						foreach (miteRen.Common.DTOs.Document.Invoice.InvoicePaymentDto item in list)
						{
							rows.Add(Mapper.Map<RegisterInvoicePayment>(item));
						}
						if (InvoiceViewModel != null)
						{
							InvoiceViewModel.PaymentSummaryModel.SetRows(rows);
						}
						if (InvoiceViewModel != null)
						{
							InvoiceViewModel.PaymentMethodsModel.Rows = rows;
						}
					}
				}
				else if (state.State == RegisterInvoiceState.Invoice && InvoiceViewModel?.Document.LegalPerson != null && !string.IsNullOrEmpty(InvoiceViewModel.Document.LegalPerson.ToString()))
				{
					await InvoiceViewModel.CheckCustomerForOpenAdvances(false);
				}
				else if (state.State == RegisterInvoiceState.RestoredInvoice && state.Params != null)
				{
					// The invoice model is rebuilt from the DTO, then the header is pointed at the
					// resulting Document. A value that is not an InvoiceDto changes nothing.
					state.Params.TryGetValue("InvoiceToCorrect", out var invoiceToCorrectValue);
					if (invoiceToCorrectValue is miteRen.Common.DTOs.Document.Invoice.InvoiceDto invoiceToCorrect)
					{
						if (InvoiceViewModel != null)
						{
							InvoiceViewModel.InitializeFromDto(invoiceToCorrect);
						}
						InvoiceViewModel?.HeaderViewModel.SetDocument(InvoiceViewModel.Document);
					}
				}
				else if (state.State == RegisterInvoiceState.DeliveryNote)
				{
					// Switching to delivery notes from the invoice side moves the Register action
					// container context to the delivery note model. LoadEmptyDraft defaults to
					// false and, when present, must be a bool.
					if (DeliveryNoteViewModel != null)
					{
						SetActionContainerContext(DeliveryNoteViewModel);
					}
					bool loadEmptyDraft = false;
					if (state.Params != null && state.Params.TryGetValue("LoadEmptyDraft", out var loadEmptyDraftValue))
					{
						loadEmptyDraft = (bool)loadEmptyDraftValue;
					}
					if (DeliveryNoteViewModel != null)
					{
						await DeliveryNoteViewModel.OnInitializeDocument(loadEmptyDraft);
					}
				}
				// The navigation containers are refreshed after every state change, whichever
				// branch above ran.
				if (RegisterNavigationContainer != null)
				{
					RegisterNavigationContainer.OnMenuChanged();
				}
				if (RegisterPortraitNavigationContainer != null)
				{
					RegisterPortraitNavigationContainer.OnStateChanged();
				}
				// Parsing through ToString accepts both a bool true and the string "True". A value
				// such as "yes" fails to parse and leaves Condition false, so ReloadData is only
				// ever called with true.
				bool Condition = false;
				if (state.Params?.TryGetValue("overwritePricelists", out var data) == true && bool.TryParse(data.ToString(), out var result))
				{
					Condition = result;
				}
				if (Condition)
				{
					PricelistService.ReloadData(Condition);
				}
			}
		};
		// Attach comes before the hook assignments below, which route payment finishing,
		// completion and new invoice events to the customer display.
		CustomerDisplayReceiptService.Attach(InvoiceViewModel);
		InvoiceViewModel.CustomerDisplayPaymentFinishing = CustomerDisplayReceiptService.ShowPaymentFinishing;
		InvoiceViewModel.CustomerDisplayPaymentFinishingEnded = CustomerDisplayReceiptService.EndPaymentFinishing;
		// Wrapped so that the invoice model's Currency is added, read at the moment completion is
		// reported.
		InvoiceViewModel.CustomerDisplayInvoiceCompleted = delegate(miteRen.Common.DTOs.Document.Invoice.InvoiceDto invoice, decimal? amountPaid)
		{
			CustomerDisplayReceiptService.ShowCompleted(invoice, InvoiceViewModel.Currency, amountPaid);
		};
		InvoiceViewModel.CustomerDisplayNewInvoiceRequested = CustomerDisplayReceiptService.ShowNewInvoice;
		// Parameters are reloaded before the tile schema check. A missing schema throws a
		// UserFriendlyException, which ends Initalize before the delivery note model is built.
		await InvoiceViewModel.ReloadParameters();
		if (codeTableCacheService.TileSchema == null)
		{
			throw new UserFriendlyException("No button schema!", Loc.GetExceptionNoButtonSchema());
		}
	}

	/// <summary>
	/// Mirrors the invoice setup for delivery notes. It finishes by setting the customer display
	/// mode for the current register state and reloading the delivery note parameters.
	/// </summary>
	private async Task InitializeDeliveryNoteModel(IPosAppContext context, ICodeTableCacheService codeTableCacheService, IRegisterLoginService loginService, IMapper mapper, IMediator mediator, IPricelistService pricelistService, IPosParameterService posParameterService, IParameterService parameterService, ICommonParametersLoader parameterLoader, ISDialogService dialogService, miteRen.Presentation.Client.Services.Dialog.IPosDialogService posDialogService, IDocumentCalculationService<miteRen.Common.DTOs.Document.DeliveryNote.DeliveryNoteItemDto> deliveryNoteCalculationService, IPosInputModeService inputService, IPosPrintService printService, NavigationManager navigationManager, IJSRuntime jsInvoker, ILogger logger, IPageService pageService, EnumLocalizer enumLoc, RegisterLayoutService layoutService)
	{
		DeliveryNoteViewModel = new miteRen.Presentation.Client.Model.Register.DeliveryNote.RegisterDeliveryNoteViewModel(context, codeTableCacheService, loginService, mapper, Loc, CommonLoc, mediator, pricelistService, posParameterService, parameterService, parameterLoader, dialogService, posDialogService, deliveryNoteCalculationService, inputService, printService, navigationManager, jsInvoker, logger, pageService, enumLoc, layoutService)
		{
			StateChangedAction = async delegate(RegisterStateChanged state)
			{
				ActivateCustomerDisplayForState(state.State);
				if (state.State == RegisterInvoiceState.Doers && state.Params != null)
				{
					state.Params.TryGetValue("Item", out var value);
					// A missing "Item" key gives null and skips the refresh; a present value must
					// be a RegisterDeliveryNoteItem.
					miteRen.Presentation.Client.Model.Register.DeliveryNote.RegisterDeliveryNoteItem registerDeliveryNoteItem = (miteRen.Presentation.Client.Model.Register.DeliveryNote.RegisterDeliveryNoteItem)value;
					if (DeliveryNoteViewModel != null && registerDeliveryNoteItem != null)
					{
						await DeliveryNoteViewModel.RefreshRegisterState(registerDeliveryNoteItem);
					}
				}
				else if (state.State == RegisterInvoiceState.Invoice)
				{
					if (InvoiceViewModel != null)
					{
						SetActionContainerContext(InvoiceViewModel);
					}
					// A missing document, or one with 0 items, is always reinitialized. A document
					// that has items is reinitialized only when LoadEmptyDraft is present, using
					// its value: true loads an empty draft.
					if (InvoiceViewModel != null && (InvoiceViewModel.Document == null || InvoiceViewModel.Document.Items.Count == 0))
					{
						await InvoiceViewModel.OnInitializeDocument();
					}
					else
					{
						bool result = false;
						if (state.Params != null && state.Params.TryGetValue("LoadEmptyDraft", out var loadEmptyDraftValue))
						{
							result = (bool)loadEmptyDraftValue;
							if (InvoiceViewModel != null)
							{
								await InvoiceViewModel.OnInitializeDocument(result);
							}
						}
					}
					if (RegisterNavigationContainer != null)
					{
						// Only the landscape container is re-rendered on this path.
						await RegisterNavigationContainer.Rerender();
					}
				}
				else if (DeliveryNoteViewModel != null && state.State == RegisterInvoiceState.DeliveryNote)
				{
					SetActionContainerContext(DeliveryNoteViewModel);
				}
			}
		};
		CustomerDisplayReceiptService.Attach(DeliveryNoteViewModel);
		DeliveryNoteViewModel.CustomerDisplayDeliveryNoteFinishing = CustomerDisplayReceiptService.ShowDeliveryNoteFinishing;
		DeliveryNoteViewModel.CustomerDisplayDeliveryNoteFinishingEnded = CustomerDisplayReceiptService.EndDeliveryNoteFinishing;
		DeliveryNoteViewModel.CustomerDisplayDeliveryNoteCompleted = delegate(miteRen.Common.DTOs.Document.DeliveryNote.DeliveryNoteDto deliveryNote)
		{
			// Adds the delivery note model's Currency, read when completion is reported.
			CustomerDisplayReceiptService.ShowCompleted(deliveryNote, DeliveryNoteViewModel.Currency);
		};
		DeliveryNoteViewModel.CustomerDisplayNewDeliveryNoteRequested = CustomerDisplayReceiptService.ShowNewDeliveryNote;
		// No state change has fired yet, so the display mode is set once from the state
		// RegisterStateViewModel holds now.
		ActivateCustomerDisplayForState(RegisterStateViewModel.RegisterState);
		await DeliveryNoteViewModel.ReloadParameters();
	}

	/// <summary>
	/// Doers and the two return states count as delivery note mode, and all invoice-related states
	/// as invoice mode. Any state not listed leaves the display mode as it was.
	/// </summary>
	private void ActivateCustomerDisplayForState(RegisterInvoiceState state)
	{
		switch (state)
		{
		case RegisterInvoiceState.DeliveryNote:
		case RegisterInvoiceState.Doers:
		case RegisterInvoiceState.ReturnInvoice:
		case RegisterInvoiceState.ReturnDeliveryNote:
			CustomerDisplayReceiptService.ActivateDeliveryNote();
			break;
		case RegisterInvoiceState.Invoice:
		case RegisterInvoiceState.Foreign:
		case RegisterInvoiceState.Preview:
		case RegisterInvoiceState.Payment:
		case RegisterInvoiceState.ShowPaymentCompleted:
		case RegisterInvoiceState.RestoredInvoice:
		case RegisterInvoiceState.CreatingInvoiceFromAdvance:
		case RegisterInvoiceState.Advance:
			CustomerDisplayReceiptService.ActivateInvoice();
			break;
		}
	}

	/// <summary>
	/// Takes object so either child view model can be passed; the Register action group then
	/// receives it as its context.
	/// </summary>
	private void SetActionContainerContext(object ViewModel)
	{
		// If no Register container exists, nothing happens.
		ActionContainerProvider.GetActionContainer(PosActionGroupId.Register)?.SetContext(ViewModel);
	}

	/// <summary>
	/// Asks the login service for the current state. It shows a message box when either the message
	/// or the title is non-empty, then asks the host to re-render.
	/// </summary>
	public async Task ReloadRegisterState()
	{
		var (currentState, message, title) = await LoginService.RequestState();
		CurrentState = currentState;
		if (!string.IsNullOrEmpty(message) || !string.IsNullOrEmpty(title))
		{
			await DialogService.ShowMessageBox(message, title);
		}
		if (StateHasChanged != null)
		{
			await StateHasChanged();
		}
	}

	/// <summary>
	/// All four refreshes start at once and run concurrently, and the returned task completes when
	/// all of them finish. Before Initalize has created the invoice model, every task is already
	/// completed, so Warmup completes immediately.
	/// </summary>
	public Task Warmup()
	{
		Task unsynchronizedInvoicesTask = ((InvoiceViewModel != null) ? InvoiceViewModel.RefreshUnsynchronizedInvoicesAsync() : Task.CompletedTask);
		Task unfiscalizedInvoicesTask = ((InvoiceViewModel != null) ? InvoiceViewModel.RefreshUnfiscalizedInvoicesAsync() : Task.CompletedTask);
		Task initializeDocumentTask = ((InvoiceViewModel != null) ? InvoiceViewModel.OnInitializeDocument() : Task.CompletedTask);
		Task documentNumberTask = ((InvoiceViewModel != null) ? InvoiceViewModel.HeaderViewModel.RefreshDocumentNumber() : Task.CompletedTask);
		return Task.WhenAll(initializeDocumentTask, unsynchronizedInvoicesTask, unfiscalizedInvoicesTask, documentNumberTask);
	}
}
