/*
 * Blazor component, built directly as a render tree, that hosts the register screen inside a
 * Telerik drawer. The drawer's side panel holds the menu and the zoom, language, remote-access,
 * fullscreen, settings and exit controls, and its content area shows one state component chosen
 * from RegisterStateViewModel.RegisterState. On initialization the component registers itself on
 * the cascaded RegisterViewModel, loads the menu, reads the version, sets up the POS terminal and
 * starts a background certificate-expiry check. Menu clicks go through OnMenuItemCallback so the
 * parent can cancel them, and the register-finish entry also opens a dialog whose footer buttons
 * call into RegisterFinishDialogContent. Zoom changes are stored on the view model, saved through
 * MediatR as a "Zoom" parameter, and applied by a generated style block that sets both CSS zoom
 * and a --zoom variable.
 */
using miteRen.Common.DTOs.Version;
using miteRen.Common.Helpers;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Toolbar;
using miteRen.Common.UI.Shared.Layout.TopBottomLayout;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common.Interfaces;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.Print;
using miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;
using miteRen.Presentation.Client.Shared.Components.Register.Finish;
using miteRen.Presentation.Client.Shared.Components.RemoteAccess;
using miteRen.Presentation.Client.Shared.Components.Settings;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Collections.ObjectModel;
using System.Globalization;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Drawer;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components.Web;
using PointerEventArgs = Microsoft.AspNetCore.Components.Web.PointerEventArgs;
using miteRen.Common;
using miteRen.Common.UI.Shared.Components.CultureSelector;
using GeneratedLocalization.miteRen.Common.Localization;
using MediatR;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Shared.Components;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class RegisterNavigationContainer : ComponentBase
    {
        /// <summary>
        /// First part of the style block written at the end of BuildRenderTree. It ends right after
        /// "zoom:" inside the html rule, so the zoom value written next completes that declaration.
        /// Sizes such as .drawer and .mainContainer divide 100vw and 100vh by --zoom: at a zoom of
        /// 1.25 the width becomes 80vw before zooming, and the html zoom scales it back to the full
        /// viewport.
        /// </summary>
        private const string StylesBeforeHtmlZoom = """
    .btn-menu {
        height: 34px;
        width: 34px;
        background-color: #FCFCFC !important;
        border-color: #FCFCFC !important;
    }

    .btn-fiskal {
        height: 34px;
        width: 34px;
        background-color: transparent !important;
        color: transparent !important;
        border: none !important;
        box-shadow: none !important;
    }

    .btnIssue {
        width: 100%;
        height: 45px;
        font-size: 18px !important;
    }

    .itemsContainer {
        background-color: transparent;
        height: 100%;
    }

    .invoiceContainer {
        background-color: white;
        height: 100%;
        width: 100%;
        padding: 1px;
    }

    .row1 {
        max-height: 40px;
        min-height: 40px;
        min-width: 550px;
    }

    .row2 {
        max-height: 55px;
        min-height: 55px;
        padding-left: 15px;
        padding-right: 15px;
    }

    .row3 {
        max-height: 95px;
        min-height: 95px;
        display: flex;
        padding-left: 15px;
        padding-right: 25px;
        align-items: center;
    }

    .row4 {
        max-height: calc(100vh - 195px);
        min-height: calc(100vh - 195px);
    }

    .drawer {
        width: calc(100vw / var(--zoom));
        height: calc(100vh / var(--zoom));
        margin: 0px;
    }

    .drawer .k-drawer-content {
        width: calc(100vw / var(--zoom));
        height: calc(100vh / var(--zoom));
        margin: 0px;
    }

    .k-drawer-expanded .k-drawer-wrapper {
        padding: 20px;
        height: 100%;
    }

    .mainContainer {
        width: calc(100vw / var(--zoom));
        height: calc(100vh / var(--zoom));
        /*padding: 10px;*/
        margin: 0px;
        /*background-color: #fafafa;*/
    }

    .navigationHeader {
        border-bottom: none;
        border-bottom-color: lightgray;
        border-bottom-width: thin;
    }

    .navigationHeader .k-i-x {
        font-size: 22px;
    }

    .navigationHeaderTitle {
        vertical-align: middle;
        text-align: left;
        font: normal normal 500 26px/36px Open Sans;
        letter-spacing: 0px;
        color: #A4A6A7;
        opacity: 1;
        padding-left: 8px;
    }

    .navigationTitle {
        margin-left: 10px;
        text-align: left;
        font: normal normal 500 26px/36px Open Sans;
        letter-spacing: 0px;
        color: #121212;
        opacity: 1;
        vertical-align: middle;
    }

    .navigationButton {
        width: 100%;
        justify-content: start;
        padding-left: 13px;
        padding-top: 15px;
        padding-bottom: 15px;
    }

    .navigationButton .k-icon {
        color: #121212;
        font-size: 20px;
    }

    .mobile .navigationButton {
        height: inherit !important;
    }

    .navigationButtonCaption {
        padding-left: 12px;
        text-align: left;
        font: normal normal 500 25px/36px Open Sans;
        letter-spacing: 0px;
        color: #121212;
        opacity: 1;
    }

    .regNavigationHeader {
        background-color: #fafafa;
        padding: 1px;
    }

    .regItemsHeader {
        background-color: #fafafa;
        padding: 1px;
        height: 160px;
    }

    .regNavigationContent {
        background-color: #fafafa;
        padding: 1px;
    }

    .loaderContainer .k-loader-container .k-loader-primary {
        color: #0072BC !important;
    }

    .k-loader-container .k-loader-primary {
        color: #0072BC !important;
    }

    .k-loader-primary {
        color: #0072BC !important;
    }

    .k-loader-container .k-text-primary {
        color: #0072BC !important;
    }

    .BottomArea {
        height: 100%;
        display: grid;
        grid-template-rows: 1fr auto;
        align-items: end;
    }

    .BottomButtons {
        display: grid;
        grid-template-rows: auto auto;
        gap: 5px;
        justify-content: center;
    }

    .ZoomGroup,
    .ButtonGroup {
        display: flex;
        justify-content: center;
        gap: 5px;
    }

    .ZoomButton {
        height: 40px;
        width: 40px;
        padding: 5px !important;
    }

    .Version {
        text-align: center;
        font-size: 12px;
        opacity: 0.7;
        margin-top: 3px;
    }

    html {
        zoom:
""";

        /// <summary>
        /// Middle part of the style block. It closes the html zoom declaration and opens a rule on
        /// every element that sets the --zoom custom property. The same value is then written a
        /// second time after this text, so the calc() expressions above can divide by it.
        /// </summary>
        private const string StylesBeforeZoomVariable = """
;
    }

    * {
        --zoom:
""";

        /// <summary>
        /// Closing part of the style block. It ends the --zoom rule and adds styles that do not
        /// depend on the zoom value, including clickedNavigationButton, the highlight that
        /// BuildMenuList applies to the pressed menu entry.
        /// </summary>
        private const string StylesAfterZoomVariable = """
;
    }

    .ZoomLabel {
        margin-left: 10px;
        margin-right: 10px;
        height: 40px;
        display: flex;
        align-items: center;
        justify-content: center;
    }

    .k-svg-icon {
        align-items: unset;
    }

    .menu-icon {
        margin-bottom: 9px;
        color: black;
    }

    .menu-button-icon {
        height: 34px;
        width: 34px;
    }

    .drawer-close-button {
        left: 5px;
    }

    .tool-button {
        height: 30px;
        width: 30px;
    }

    .clickedNavigationButton {
        background-color: rgba(156, 156, 156, 0.08) !important;
    }

""";

        /// <summary>
        /// Localized texts for titles, captions and messages in the menu, the dialogs and the tool
        /// buttons.
        /// </summary>
        [Inject]
        public ClientLocalizer ClientLoc { get; set; } = null!;

        [Inject]
        public CommonLocalizer CommonLoc { get; set; } = null!;

        /// <summary>
        /// Source of the menu entries; InitializeMenu copies its items into MenuItems during
        /// initialization and after every language selection.
        /// </summary>
        [Inject]
        public RegisterMenuService menuService { get; set; } = null!;

        /// <summary>
        /// Used only to send SaveParameterCommand when the zoom changes.
        /// </summary>
        [Inject]
        public IMediator Mediator { get; set; } = null!;

        /// <summary>
        /// Supplies the current POS device, whose company, business premise and electronic device
        /// IDs are stamped onto the stored zoom parameter; a missing device yields empty strings.
        /// </summary>
        [Inject]
        public IPosAppContext PosContext { get; set; } = null!;

        [Inject]
        public IRegisterLoginService LoginService { get; set; } = null!;

        [Inject]
        public ISDialogService DialogService { get; set; } = null!;

        [Inject]
        public IVersionService VersionService { get; set; } = null!;

        /// <summary>
        /// Downloads and opens the remote access client in OpenISL.
        /// </summary>
        [Inject]
        public IRemoteAccessClientService ISLService { get; set; } = null!;

        /// <summary>
        /// SetPOSTerminal is awaited during initialization before the certificate check is started.
        /// </summary>
        [Inject]
        public IPosTerminalService POSTerminalService { get; set; } = null!;

        [Inject]
        public ICertificateSelectionService CertificateSelectionService { get; set; } = null!;
        
        /// <summary>
        /// Provides the register data handed to the finish dialog, and the common parameters that
        /// decide whether a cashier-report button is offered.
        /// </summary>
        [Inject]
        public ICommonParametersLoader ParametersLoader { get; set; } = null!;

        /// <summary>
        /// Reference to the state component currently shown for each group of states, assigned by
        /// reference capture in BuildStateContent. Each property stays null until its state has
        /// rendered once, and it keeps its last instance after the state changes.
        /// OnLanguageSelected uses RegisterNavigationReadyToEditState to refresh that component.
        /// </summary>
        public RegisterNavigationReadyToEditState? RegisterNavigationReadyToEditState { get; set; }
        public RegisterNavigationReadyToEditDeliveryNoteState? RegisterNavigationReadyToEditDeliveryNoteState { get; set; }
        public RegisterNavigationIssuedInvoicesState? RegisterNavigationIssuedInvoicesState { get; set; }
        public RegisterNavigationIssuedDeliveryNotesState? RegisterNavigationIssuedDeliveryNotesState { get; set; }
        public RegisterNavigationPaymentOptionsState? RegisterNavigationPaymentOptionsState { get; set; }
        public RegisterSynchronizationState? RegisterSynchronizationState { get; set; }
        public RegisterSettingsState? RegisterSettingsState { get; set; }
        public RegisterReportsState? RegisterReportsState { get; set; }
        /// <summary>
        /// Bound as the drawer's Data and enumerated by BuildMenuList; InitializeMenu clears and
        /// refills it in place rather than replacing it.
        /// </summary>
        public ObservableCollection<RegisterMenuItem> MenuItems { get; set; } = new ObservableCollection<RegisterMenuItem>();
        /// <summary>
        /// Captured from the PrintContainer rendered at the top of BuildRenderTree, so it is only
        /// set after the first render.
        /// </summary>
        public PrintContainer? PrintCont { get; set; } = null!;

        [Parameter]
        public bool FirstInitialize { get; set; } = true;

        /// <summary>
        /// Shared register view model. OnInitializedAsync dereferences it immediately, so the
        /// component must sit below a cascade that provides it. It carries the zoom values and the
        /// invoice and delivery-note view models that are cascaded to the state components.
        /// </summary>
        [CascadingParameter]
        public RegisterViewModel ViewModel { get; set; }

        /// <summary>
        /// Used to switch culture and refresh the page after a language is picked. When it is null,
        /// a language selection only rebuilds the menu and raises OnLanguageChanged.
        /// </summary>
        [CascadingParameter]
        public AppContextProvider AppContext { get; set; }

        /// <summary>
        /// Starts as an empty VersionDto so the version label in the bottom area has an object to
        /// format before OnInitializedAsync replaces it.
        /// </summary>
        private VersionDto Version = new VersionDto();

        /// <summary>
        /// InitializeMenu sets this to the text of the last menu item, and OnMenuItemClicked
        /// overwrites it when the parent does not cancel the click.
        /// </summary>
        public string NavigationTitle { get; set; } = string.Empty;

        /// <summary>
        /// Invoked for every menu click with cancelable args; setting Canceled keeps the drawer
        /// open and leaves the title unchanged.
        /// </summary>
        [Parameter]
        public EventCallback<EventArgsWithCancel<RegisterMenuItem>> OnMenuItemCallback { get; set; }

        /// <summary>
        /// Raised at the end of OnLanguageSelected, after the menu has been rebuilt.
        /// </summary>
        [Parameter]
        public EventCallback OnLanguageChanged { get; set; }

        /// <summary>
        /// Captured drawer instance. It is null until the first render, which is why the toggle and
        /// collapse helpers use null-conditional calls.
        /// </summary>
        public TelerikDrawer<RegisterMenuItem> Drawer { get; set; } = null!;

        [Parameter]
        public RenderFragment HeaderContent { get; set; }

        public DrawerMode Mode { get; set; }

        /// <summary>
        /// Menu entry under a pressed pointer, used only to choose the highlighted button class. It
        /// is cleared on pointer release or cancel and after each menu click.
        /// </summary>
        private RegisterMenuItem ClickedMenuItem { get; set; }

        /// <summary>
        /// Rebuilds MenuItems in place from the menu service. NavigationTitle ends up as the text
        /// of the last item added; with an empty menu the collection stays empty and the title
        /// keeps its previous value.
        /// </summary>
        public void InitializeMenu()
        {
            MenuItems.Clear();
            foreach (var menuItem in menuService.GetMenuItems())
            {
                MenuItems.Add(menuItem);
                NavigationTitle = menuItem.Text;
            }
        }

        /// <summary>
        /// Order matters here. The component registers itself on the view model first so other code
        /// can reach it. It then loads the menu and version before awaiting the POS terminal setup,
        /// so both are set for any render that happens during that await. The certificate check is
        /// started last and is not awaited.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            ViewModel.RegisterNavigationContainer = this;

            InitializeMenu();

            Version = VersionService.GetCurrentVersion();

            await POSTerminalService.SetPOSTerminal();

            // Runs on a thread-pool thread without being awaited, so initialization finishes
            // without waiting for the check. A warning dialog appears only when a certificate is
            // set and valid and its expiration-warning flag is on; a null result or an invalid
            // certificate shows nothing here.
            Task.Run(async () =>
            {
                var certificateCheck = await CertificateSelectionService.IsCertificateSetAndValid();
                if (certificateCheck?.IsSetAndValid ?? false)
                {
                    if (certificateCheck?.WarnExpiration ?? false)
                    {
                        // The dialog is shown through InvokeAsync because this code runs outside
                        // the renderer's synchronization context.
                        await InvokeAsync(async () =>
                        {
                            await DialogService.ShowMessageBox(
                                CommonLoc.GetCommonTextWarning(),
                                new MarkupString(ClientLoc.GetCertificateWarning(certificateCheck.CertificateAlias, certificateCheck.ExpirationDate)),
                                "OK");
                        });
                    }

                }
            });
        }

        /// <summary>
        /// Toggles the drawer open or closed without awaiting the returned task; before the drawer
        /// reference is captured it does nothing. Every state component except the payment and
        /// reports cases receives it as OnNavigationClicked.
        /// </summary>
        protected void OnMenuClicked()
        {
            Drawer?.ToggleAsync();
        }

        /// <summary>
        /// Handles a click on a drawer entry. Ordinary entries are passed to OnMenuItemCallback as
        /// they are. The finish entry first opens the register-finish dialog, then hands the parent
        /// the menu item for the current register state (or a new item carrying only that state),
        /// so the view behind the dialog stays where it was. In both cases the drawer closes and
        /// the title changes only when the parent leaves Canceled unset.
        /// </summary>
        protected async Task OnMenuItemClicked(RegisterMenuItem menuItem)
        {
            EventArgsWithCancel<RegisterMenuItem> args = new(menuItem);

            if (menuItem.Id == "miRegisterFinish")
            {
                // May be null. It is passed to the dialog only when present, and its validity
                // decides which footer buttons are offered.
                RegisterInfoDto? register = ParametersLoader.Register;
                // Declared before Show so the close callback and the footer button actions can
                // capture it. Those run only after Show has returned, when the variable holds the
                // reference.
                ISDialogReference? dialog = null;

                dialog = DialogService.Show<RegisterFinishDialogContent>(
                    ClientLoc.GetRegisterNavigationRegisterFinish(),
                    opt =>
                    {
                        if (register != null)
                        {
                            opt.Add("Register", register);
                        }

                        // Lets the dialog content close its own dialog.
                        opt.Add("CloseDialog", EventCallback.Factory.Create(this, () =>
                        {
                            dialog?.Close();
                        }));
                    },
                    options =>
                    {
                        options.Width = "95vw";
                        options.MaxWidth = "1123px";

                        // A valid register gets a booking button, an optional cashier-report
                        // button and an entry-view button. Otherwise only a print button is
                        // offered, which loads the data through GetData.
                        if (RegisterInfoDto.IsRegisterValid(register))
                        {
                            options.AddPrimaryFooterButton(btn =>
                            {
                                btn.Text = ClientLoc.GetRegisterFinishBookInvoices();
                                // Closes the dialog only when BookInvoices reports success; on
                                // false the dialog stays open, and PreventClose below keeps the
                                // button itself from closing it.
                                btn.CustomAction = async () =>
                                {
                                    if (dialog != null)
                                    {
                                        if (dialog.DialogContentInstance is RegisterFinishDialogContent dialogContent)
                                        {
                                            var result = await dialogContent.BookInvoices();
                                            if (result)
                                            {
                                                dialog.Close();
                                            }
                                        }
                                    }
                                };
                                // These flags stop the footer buttons from submitting or closing
                                // the dialog on their own, leaving closing to the custom actions
                                // or to the content.
                                btn.PreventSubmit = true;
                                btn.Submit = false;
                                btn.PreventClose = true;
                            });

                            // The cashier-report button appears only when the common parameters
                            // are loaded and allow it; a null parameter set counts as not allowed.
                            if (ParametersLoader.CommonParameters?.AllowsCashierReport ?? false)
                            {
                                options.AddWhiteFooterButton(btn =>
                            {
                                btn.Text = ClientLoc.GetRegisterFinishCashierReport();
                                btn.Overflow = SToolbarButtonBase.SToolBarItemOverflow.Auto;
                                // Each action returns the content method's task, or a completed
                                // task when the dialog or its content instance is not available,
                                // so the button never awaits null.
                                btn.CustomAction = () =>
                                {
                                    if (dialog != null)
                                    {
                                        if (dialog.DialogContentInstance is RegisterFinishDialogContent dialogContent)
                                        {
                                            return dialogContent.CashierReport();
                                        }
                                    }

                                    return Task.CompletedTask;
                                };
                                btn.PreventSubmit = true;
                                btn.Submit = false;
                                btn.PreventClose = true;
                            });
                            }
                            

                            options.AddWhiteFooterButton(btn =>
                            {
                                btn.Text = ClientLoc.GetRegisterFinishEntryView();
                                btn.Overflow = SToolbarButtonBase.SToolBarItemOverflow.Auto;                                
                                btn.CustomAction = () =>
                                {
                                    if (dialog != null)
                                    {
                                        if (dialog.DialogContentInstance is RegisterFinishDialogContent dialogContent)
                                        {
                                            return dialogContent.GetRegisterEntry();
                                        }
                                    }

                                    return Task.CompletedTask;
                                };
                                btn.PreventSubmit = true;
                                btn.Submit = false;
                                btn.PreventClose = true;
                            });
                        }
                        else
                        {
                            options.AddPrimaryFooterButton(btn =>
                            {
                                btn.Text = ClientLoc.GetRegisterReportPrint();
                                btn.CustomAction = () =>
                                {
                                    if (dialog != null)
                                    {
                                        if (dialog.DialogContentInstance is RegisterFinishDialogContent dialogContent)
                                        {
                                            return dialogContent.GetData();
                                        }
                                    }

                                    return Task.CompletedTask;
                                };
                                btn.PreventSubmit = true;
                                btn.Submit = false;
                                btn.PreventClose = true;
                            });
                        }
                    });
                // Takes the first menu entry whose InvoiceState matches the current register
                // state; FirstOrDefault gives null when no entry matches.
                var regInvoceState = MenuItems
                    .Where(w => w.InvoiceState == RegisterStateViewModel.RegisterState)
                    .FirstOrDefault();

                if (regInvoceState != null)
                {
                    args = new EventArgsWithCancel<RegisterMenuItem>(regInvoceState);
                }
                else
                {
                    // Fallback item with no text or ID, carrying only the current state for the
                    // callback.
                    args = new EventArgsWithCancel<RegisterMenuItem>(new RegisterMenuItem()
                    {
                        InvoiceState = RegisterStateViewModel.RegisterState
                    });
                }
            }

            // The callback receives args, which for the finish entry is the substituted item. The
            // title below still uses the text of the entry that was actually clicked.
            await OnMenuItemCallback.InvokeAsync(args);

            if (!args.Canceled)
            {
                NavigationTitle = menuItem.Text;
                OnCloseMenuClicked();
            }

            // Clears any remaining highlight whether or not the click was canceled.
            ClickedMenuItem = null;
        }

        /// <summary>
        /// Back action of the payment-options state; with no invoice view model it does nothing.
        /// Otherwise the loyalty benefit is removed before leaving payment. An interim invoice then
        /// returns to the interim corrective state, with its document passed as InvoiceToCorrect,
        /// and every other state returns to item editing.
        /// </summary>
        protected async Task OnPaymentOptionsBackClicked()
        {
            if (ViewModel.InvoiceViewModel == null)
            {
                return;
            }

            await ViewModel.InvoiceViewModel.RemoveLoyalityBenefit();

            if (RegisterStateViewModel.RegisterState == RegisterInvoiceState.InterimInvoice)
            {
                Dictionary<string, object> dictionary = new()
                {
                    { "InvoiceToCorrect", ViewModel.InvoiceViewModel.Document }
                };
                await ViewModel.InvoiceViewModel.GoToState(RegisterInvoiceState.InterimCorrectiveInvoice, true, dictionary);
            }
            else
            {
                await ViewModel.InvoiceViewModel.GoToState(RegisterInvoiceState.InvoiceItemsEdit, true, null);
            }
        }

        /// <summary>
        /// Collapses the drawer without awaiting; also used after a menu click that was not
        /// canceled.
        /// </summary>
        protected void OnCloseMenuClicked()
        {
            Drawer?.CollapseAsync();
        }

        /// <summary>
        /// Raises the zoom by 0.1, for example from 1.0 to 1.1, and stores it as the Zoom
        /// parameter. An existing parameter gets the new value plus the current device IDs;
        /// otherwise a new parameter is created for the device and the current cashier. The save
        /// command also asks for a remote save, and the returned task is the MediatR send.
        /// </summary>
        private Task ZoomIn()
        {
            // Decimal arithmetic keeps repeated steps exact, so ten steps from 1.0 give exactly
            // 2.0 without binary rounding.
            ViewModel.DisplayZoom += (decimal)0.1;

            if (ViewModel.ZoomParameter != null)
            {
                ViewModel.ZoomParameter.Value = ViewModel.DisplayZoomValue;
                ViewModel.ZoomParameter.BackendCompanyId = PosContext.CurrentPosDevice?.CompanyID ?? string.Empty;
                ViewModel.ZoomParameter.BuisnessPremiseId = PosContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty;
                ViewModel.ZoomParameter.ElectronicDeviceId = PosContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty;
            }
            else
            {
                ViewModel.ZoomParameter = new ParameterDto
                {
                    Id = GuidHelper.GetUUID(),
                    BackendCompanyId = PosContext.CurrentPosDevice?.CompanyID ?? string.Empty,
                    BuisnessPremiseId = PosContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
                    ElectronicDeviceId = PosContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty,
                    Name = "Zoom",
                    UserId = LoginService.CurrentCashier?.Id ?? string.Empty,
                    Value = ViewModel.DisplayZoomValue,
                };
            }

            SaveParameterCommand param = new()
            {
                Parameter = ViewModel.ZoomParameter,
                SaveRemotely = true,
            };
            
            return Mediator.Send(param);
        }

        /// <summary>
        /// Switches the invoice view model to the Settings state, then toggles the drawer. The
        /// settings button sits in the drawer's bottom area, so the toggle folds the drawer away.
        /// Does nothing when there is no invoice view model.
        /// </summary>
        private async Task OpenSettings()
        {
            if (ViewModel.InvoiceViewModel == null)
            {
                return;
            }
            await ViewModel.InvoiceViewModel.GoToState(RegisterInvoiceState.Settings, true, null);

            if (Drawer != null)
            {
                await Drawer.ToggleAsync();
            }
        }

        /// <summary>
        /// Asks for confirmation and ends the process with exit code 0 only on an explicit yes; a
        /// null result from the message box counts as no.
        /// </summary>
        private async Task Exit()
        {
            bool? result = await DialogService.ShowYesNoMessageBox(
                ClientLoc.GetRegisterNavigationExit(), 
                ClientLoc.GetRegisterNavigationExitPrompt());
            if (result.HasValue && result.Value)
            {
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Runs the remote-access flow through TaskHelper.ExecuteTask so the click handler does not
        /// wait for it. A progress dialog is shown while the client downloads. After a successful
        /// download the client is opened and the dialog closed, with an error message if opening
        /// failed. A failed or null download closes the dialog and shows the same error message.
        /// </summary>
        private void OpenISL()
        {
            TaskHelper.ExecuteTask(async (cancellationToken) =>
            {
                ISDialogReference? dialog = null;

                // Every dialog call goes through InvokeAsync, so it runs on the renderer's
                // synchronization context whatever thread the task body continues on.
                await InvokeAsync(() =>
                {
                    dialog = DialogService.Show<RemoteAccessDialogContent>(ClientLoc.GetRemoteAccessTitle(),
                    param =>
                    {

                    },
                    opt =>
                    {
                        opt.MinWidth = "250px";
                        opt.CloseButton = false;
                        // With no close button and no default footer buttons the user cannot
                        // dismiss this dialog; only the flow below closes it.
                        opt.HideDefaultFooterButtons = true;
                    });
                });


                Result? result = await ISLService.DownloadRemoteAccessClient();
                if (result != null && result.Succeeded)
                {
                    Result? opened = await ISLService.OpenRemoteAccessClient();

                    await InvokeAsync(() =>
                    {
                        dialog?.Close();
                    }); 

                    if (opened == null || !opened.Succeeded)
                    {
                        await InvokeAsync(async () =>
                        {
                            await DialogService.ShowMessageBox(ClientLoc.GetRemoteAccessErrorTitle(), ClientLoc.GetRemoteAccessErrorMessage(), "OK");
                        });
                    }
                }
                else
                {
                    await InvokeAsync(() =>
                    {
                        dialog?.Close();
                    }); 

                    await InvokeAsync(async () =>
                    {
                        await DialogService.ShowMessageBox(ClientLoc.GetRemoteAccessErrorTitle(), ClientLoc.GetRemoteAccessErrorMessage(), "OK");
                    });
                }

                // A final close runs on every path once a dialog reference exists, after the
                // branch-specific handling above.
                if (dialog != null)
                {
                    await InvokeAsync(dialog.Close);
                }
            });
        }

        /// <summary>
        /// Applies a language chosen in the culture selector. With an app context and a non-empty
        /// IETF tag such as "de-DE", the culture manager switches culture, the ready-to-edit state
        /// and its invoice header are refreshed, and the page is refreshed. The menu is rebuilt and
        /// OnLanguageChanged raised in every case, so the menu texts follow the active culture.
        /// </summary>
        private async Task OnLanguageSelected(string SelectedLanguage)
        {
            if (AppContext != null
                && !string.IsNullOrEmpty(SelectedLanguage))
            {
                AppContext.CultureManager.SwitchCultureInfoTo(CultureInfo.GetCultureInfoByIetfLanguageTag(SelectedLanguage));

                if (RegisterNavigationReadyToEditState != null)
                {
                    RegisterNavigationReadyToEditState.ShouldRerender = true;
                    await RegisterNavigationReadyToEditState.Refresh();
                    // The invoice header may not be captured yet; in that case a completed task is
                    // awaited instead.
                    await (RegisterNavigationReadyToEditState.RegisterInvoiceHeaderRef?.Refresh() ?? Task.CompletedTask);
                }

                await AppContext.RefreshPage();
            }

            InitializeMenu();

            await OnLanguageChanged.InvokeAsync();
        }

        /// <summary>
        /// Lowers the zoom by 0.1 and saves it the same way as ZoomIn. When a parameter already
        /// exists, only its value is updated here; the device IDs set when it was created, or by an
        /// earlier ZoomIn, stay as they are.
        /// </summary>
        private Task ZoomOut()
        {
            ViewModel.DisplayZoom -= (decimal)0.1;

            if (ViewModel.ZoomParameter != null)
            {
                ViewModel.ZoomParameter.Value = ViewModel.DisplayZoomValue;
            }
            else
            {
                ViewModel.ZoomParameter = new ParameterDto
                {
                    Id = GuidHelper.GetUUID(),
                    BackendCompanyId = PosContext.CurrentPosDevice?.CompanyID ?? string.Empty,
                    BuisnessPremiseId = PosContext.CurrentPosDevice?.BusinessPremiseID ?? string.Empty,
                    ElectronicDeviceId = PosContext.CurrentPosDevice?.ElectronicDeviceID ?? string.Empty,
                    Name = "Zoom",
                    UserId = LoginService.CurrentCashier?.Id ?? string.Empty,
                    Value = ViewModel.DisplayZoomValue,
                };
            }

            SaveParameterCommand param = new()
            {
                Parameter = ViewModel.ZoomParameter,
                SaveRemotely = true,
            };

            return Mediator.Send(param);
        }

        /// <summary>
        /// Entry point for other code to request a re-render after the menu changes.
        /// </summary>
        public Task OnMenuChanged()
        {
            return Rerender();
        }

        /// <summary>
        /// Pointer-down on a menu entry. The EventCallback re-renders this component, which then
        /// gives that entry the clickedNavigationButton class.
        /// </summary>
        private void OnButtonTouch(RegisterMenuItem menu)
        {
            ClickedMenuItem = menu;
        }

        /// <summary>
        /// Registered both on each menu entry and on the outer div, so releasing or cancelling the
        /// pointer anywhere over the component removes the highlight.
        /// </summary>
        private void OnButtonRelease()
        {
            ClickedMenuItem = null;
        }


        /// <summary>
        /// Uses InvokeAsync so callers on other threads can trigger StateHasChanged on the
        /// renderer's synchronization context.
        /// </summary>
        public Task Rerender()
        {
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Callable from JavaScript through JSInterop. In an invoice state it advances the
        /// after-item-added flag of the invoice view model; in a delivery-note state, that of the
        /// delivery-note view model. Trace: with AfterItemAddedState true and 0 clicks, the first
        /// call raises the count to 1 and the second call clears the state. Once the count reaches
        /// 1 it is not raised further, and nothing here resets it. Any exception is swallowed, so
        /// it never reaches the JavaScript caller.
        /// </summary>
        [JSInvokable]
        public void OnClickWindowEvent()
        {
            try
            {

                if (RegisterStateViewModel.IsInvoiceState
                    && ViewModel.InvoiceViewModel != null)
                {
                    if (ViewModel.InvoiceViewModel.AfterItemAddedState
                        && ViewModel.InvoiceViewModel.AfterItemAddedClicks > 0)
                    {
                        ViewModel.InvoiceViewModel.AfterItemAddedState = false;
                    }
                    else if (ViewModel.InvoiceViewModel.AfterItemAddedClicks < 1)
                    {
                        ViewModel.InvoiceViewModel.AfterItemAddedClicks++;
                    }
                }
                else if (RegisterStateViewModel.IsDeliveryNoteState
                    && ViewModel.DeliveryNoteViewModel != null)
                {
                    if (ViewModel.DeliveryNoteViewModel.AfterItemAddedState
                        && ViewModel.DeliveryNoteViewModel.AfterItemAddedClicks > 0)
                    {
                        ViewModel.DeliveryNoteViewModel.AfterItemAddedState = false;
                    }
                    else if (ViewModel.DeliveryNoteViewModel.AfterItemAddedClicks < 1)
                    {
                        ViewModel.DeliveryNoteViewModel.AfterItemAddedClicks++;
                    }
                }
            }
            catch { }

        }

        /// <summary>
        /// Builds the whole component by hand: a PrintContainer whose reference is captured, a div
        /// wrapping the drawer, and a style element carrying the zoom value. The drawer receives
        /// MenuItems, BuildDrawerContent for the main area and BuildDrawerTemplate for the side
        /// panel.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PrintContainer>(0);
            builder.AddComponentReferenceCapture(1, value => PrintCont = (PrintContainer)value);
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            // Releasing the pointer anywhere inside the component clears the pressed-entry
            // highlight, even when the pointer left the button before release.
            builder.AddAttribute(3, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, OnButtonRelease));
            builder.AddAttribute(4, "onpointercancel", EventCallback.Factory.Create<PointerEventArgs>(this, OnButtonRelease));

            builder.OpenComponent<TelerikDrawer<RegisterMenuItem>>(5);
            builder.AddComponentParameter(6, "Data", MenuItems);
            builder.AddComponentParameter(7, "Class", "drawer Zoom");
            builder.AddComponentParameter(8, "Width", "375px");
            builder.AddComponentParameter(9, "DrawerContent", (RenderFragment)BuildDrawerContent);
            // The template ignores its items argument; BuildDrawerTemplate reads MenuItems
            // directly.
            builder.AddComponentParameter(10, "Template", (RenderFragment<IEnumerable<RegisterMenuItem>>)(items => BuildDrawerTemplate));
            builder.AddComponentReferenceCapture(11, value => Drawer = (TelerikDrawer<RegisterMenuItem>)value);
            builder.CloseComponent();

            builder.CloseElement();

            // The style text is assembled from the three constants with DisplayZoomValue written
            // twice, once for the html zoom and once for --zoom; with no view model both become
            // 1.0. The block is rebuilt on every render, so a zoom change takes effect on the next
            // render.
            builder.OpenElement(12, "style");
            builder.AddMarkupContent(13, StylesBeforeHtmlZoom);
            builder.AddContent(14, ViewModel?.DisplayZoomValue ?? "1.0");
            builder.AddMarkupContent(15, StylesBeforeZoomVariable);
            builder.AddContent(16, ViewModel?.DisplayZoomValue ?? "1.0");
            builder.AddMarkupContent(17, StylesAfterZoomVariable);
            builder.CloseElement();
        }

        /// <summary>
        /// Main drawer area: a mainContainer div whose state content is rendered as the
        /// ChildContent of SErrorBoundary.
        /// </summary>
        private void BuildDrawerContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mainContainer");
            builder.OpenComponent<SErrorBoundary>(2);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildStateContent);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// Chooses the state component from RegisterStateViewModel.RegisterState. Each group of
        /// states has its own sequence base (0, 10, 20 and so on up to 80), so switching between
        /// groups replaces the subtree instead of diffing one component into another. Every branch
        /// except reports and the fallback cascades both view models: invoice states put the
        /// invoice model outside, delivery-note states put the delivery-note model outside.
        /// </summary>
        private void BuildStateContent(RenderTreeBuilder builder)
        {
            switch (RegisterStateViewModel.RegisterState)
            {
                case RegisterInvoiceState.InvoiceItemsEdit:
                case RegisterInvoiceState.InvoiceCustomerEdit:
                case RegisterInvoiceState.CorrectiveInvoice:
                case RegisterInvoiceState.InvoiceFromDeliveryNote:
                case RegisterInvoiceState.InterimCorrectiveInvoice:
                case RegisterInvoiceState.InterimInvoiceItemsEdit:
                case RegisterInvoiceState.ReadyToEditWithLastInvoiceInfo:
                case RegisterInvoiceState.ReadyToEditCompound:
                case RegisterInvoiceState.Login:
                    // Login and the ready-to-edit invoice states share one component;
                    // OnNavigationClicked lets it toggle the drawer.
                    AddCascadingValue(builder, 0, ViewModel.InvoiceViewModel, invoiceContent =>
                        AddCascadingValue(invoiceContent, 0, ViewModel.DeliveryNoteViewModel, content =>
                        {
                            content.OpenComponent<RegisterNavigationReadyToEditState>(0);
                            content.AddComponentParameter(1, "OnNavigationClicked", EventCallback.Factory.Create(this, OnMenuClicked));
                            content.AddComponentReferenceCapture(2, value => RegisterNavigationReadyToEditState = (RegisterNavigationReadyToEditState)value);
                            content.CloseComponent();
                        }));
                    break;

                case RegisterInvoiceState.IssuedInvoices:
                case RegisterInvoiceState.IssuedInvoiceDetails:
                case RegisterInvoiceState.IssuedInvoicesCompound:
                    AddCascadingValue(builder, 10, ViewModel.InvoiceViewModel, invoiceContent =>
                        AddCascadingValue(invoiceContent, 0, ViewModel.DeliveryNoteViewModel, content =>
                        {
                            content.OpenComponent<RegisterNavigationIssuedInvoicesState>(0);
                            content.AddComponentParameter(1, "OnNavigationClicked", EventCallback.Factory.Create(this, OnMenuClicked));
                            content.AddComponentParameter(2, "Title", ClientLoc.GetRegisterNavigationIssuedInvoices());
                            content.AddComponentReferenceCapture(3, value => RegisterNavigationIssuedInvoicesState = (RegisterNavigationIssuedInvoicesState)value);
                            content.CloseComponent();
                        }));
                    break;

                // Payment states get a back callback instead of the drawer toggle; it leads to
                // OnPaymentOptionsBackClicked.
                case RegisterInvoiceState.PaymentOptions:
                case RegisterInvoiceState.InterimInvoice:
                case RegisterInvoiceState.Payment:
                case RegisterInvoiceState.RegisterInvoiceBusy:
                    AddCascadingValue(builder, 20, ViewModel.InvoiceViewModel, invoiceContent =>
                        AddCascadingValue(invoiceContent, 0, ViewModel.DeliveryNoteViewModel, content =>
                        {
                            content.OpenComponent<RegisterNavigationPaymentOptionsState>(0);
                            content.AddComponentParameter(1, "OnBackClicked", EventCallback.Factory.Create(this, OnPaymentOptionsBackClicked));
                            content.AddComponentParameter(2, "Title", ClientLoc.GetRegisterNavigationPaymentOptions());
                            content.AddComponentReferenceCapture(3, value => RegisterNavigationPaymentOptionsState = (RegisterNavigationPaymentOptionsState)value);
                            content.CloseComponent();
                        }));
                    break;

                case RegisterInvoiceState.Synchronization:
                    AddCascadingValue(builder, 30, ViewModel.InvoiceViewModel, invoiceContent =>
                        AddCascadingValue(invoiceContent, 0, ViewModel.DeliveryNoteViewModel, content =>
                        {
                            content.OpenComponent<RegisterSynchronizationState>(0);
                            content.AddComponentParameter(1, "OnNavigationClicked", EventCallback.Factory.Create(this, OnMenuClicked));
                            content.AddComponentReferenceCapture(2, value => RegisterSynchronizationState = (RegisterSynchronizationState)value);
                            content.CloseComponent();
                        }));
                    break;

                case RegisterInvoiceState.Settings:
                    AddCascadingValue(builder, 40, ViewModel.InvoiceViewModel, invoiceContent =>
                        AddCascadingValue(invoiceContent, 0, ViewModel.DeliveryNoteViewModel, content =>
                        {
                            content.OpenComponent<RegisterSettingsState>(0);
                            content.AddComponentParameter(1, "OnNavigationClicked", EventCallback.Factory.Create(this, OnMenuClicked));
                            content.AddComponentReferenceCapture(2, value => RegisterSettingsState = (RegisterSettingsState)value);
                            content.CloseComponent();
                        }));
                    break;

                case RegisterInvoiceState.DeliveryNoteItemsEdit:
                case RegisterInvoiceState.DeliveryNoteCustomerEdit:
                case RegisterInvoiceState.CorrectiveDeliveryNote:
                case RegisterInvoiceState.DeliveryNoteFromExisting:
                case RegisterInvoiceState.ReadyToEditDeliveryNoteCompound:
                case RegisterInvoiceState.ReadyToEditWithLastDeliveryNoteInfo:
                case RegisterInvoiceState.ReadyToEdit_DeliveryNote:
                case RegisterInvoiceState.ReadyToEditDelivery:
                case RegisterInvoiceState.RegisterNavigationReadyToEditDeliveryNoteState:
                    AddCascadingValue(builder, 50, ViewModel.DeliveryNoteViewModel, deliveryNoteContent =>
                        AddCascadingValue(deliveryNoteContent, 0, ViewModel.InvoiceViewModel, content =>
                        {
                            content.OpenComponent<RegisterNavigationReadyToEditDeliveryNoteState>(0);
                            content.AddComponentParameter(1, "OnNavigationClicked", EventCallback.Factory.Create(this, OnMenuClicked));
                            content.AddComponentReferenceCapture(2, value => RegisterNavigationReadyToEditDeliveryNoteState = (RegisterNavigationReadyToEditDeliveryNoteState)value);
                            content.CloseComponent();
                        }));
                    break;

                case RegisterInvoiceState.IssuedDeliveryNotes:
                case RegisterInvoiceState.IssuedDeliveryNoteDetails:
                case RegisterInvoiceState.IssuedDeliveryNotesCompound:
                    AddCascadingValue(builder, 60, ViewModel.DeliveryNoteViewModel, deliveryNoteContent =>
                        AddCascadingValue(deliveryNoteContent, 0, ViewModel.InvoiceViewModel, content =>
                        {
                            content.OpenComponent<RegisterNavigationIssuedDeliveryNotesState>(0);
                            content.AddComponentParameter(1, "OnNavigationClicked", EventCallback.Factory.Create(this, OnMenuClicked));
                            content.AddComponentParameter(2, "Title", ClientLoc.GetRegisterNavigationIssuedDeliveryNotes());
                            content.AddComponentReferenceCapture(3, value => RegisterNavigationIssuedDeliveryNotesState = (RegisterNavigationIssuedDeliveryNotesState)value);
                            content.CloseComponent();
                        }));
                    break;

                // Reports receives no cascaded view models.
                case RegisterInvoiceState.Reports:
                    builder.OpenComponent<RegisterReportsState>(70);
                    builder.AddComponentParameter(71, "OnNavigationClicked", EventCallback.Factory.Create(this, OnMenuClicked));
                    builder.AddComponentReferenceCapture(72, value => RegisterReportsState = (RegisterReportsState)value);
                    builder.CloseComponent();
                    break;

                // Any state not listed above falls back to RegisterNotImplementedState, which
                // still gets the drawer toggle.
                default:
                    builder.OpenComponent<RegisterNotImplementedState>(80);
                    builder.AddComponentParameter(81, "OnNavigationClicked", EventCallback.Factory.Create(this, OnMenuClicked));
                    builder.CloseComponent();
                    break;
            }
        }

        /// <summary>
        /// Opens a CascadingValue of the given type using sequence, sequence+1 and sequence+2, so
        /// callers leave a gap of at least three between bases. Nested calls may start again at 0
        /// because the child content is a separate fragment.
        /// </summary>
        private static void AddCascadingValue<TValue>(RenderTreeBuilder builder, int sequence, TValue value, RenderFragment childContent)
        {
            builder.OpenComponent<CascadingValue<TValue>>(sequence);
            builder.AddComponentParameter(sequence + 1, "Value", value);
            builder.AddComponentParameter(sequence + 2, "ChildContent", childContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Side panel of the drawer: the menu list in a 550px top part and the bottom controls
        /// below it. The layout type shares its name with its imported namespace, so it is fully
        /// qualified.
        /// </summary>
        private void BuildDrawerTemplate(RenderTreeBuilder builder)
        {
            builder.OpenComponent<miteRen.Common.UI.Shared.Layout.TopBottomLayout.TopBottomLayout>(0);
            builder.AddComponentParameter(1, "UseCustomUnits", true);
            builder.AddComponentParameter(2, "TopHeight", "550px");
            builder.AddComponentParameter(3, "BottomHeight", "inherit");
            builder.AddComponentParameter(4, "TopContent", (RenderFragment)BuildMenuList);
            builder.AddComponentParameter(5, "BottomContent", (RenderFragment)BuildBottomArea);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a definition list: a header row with a close button and title, then one row per
        /// entry in MenuItems. Inside the loop the same sequence numbers repeat for every item, as
        /// Blazor expects for loop bodies, so rows are matched by position.
        /// </summary>
        private void BuildMenuList(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "dl");

            builder.OpenElement(1, "dt");
            builder.AddAttribute(2, "class", "navigationHeader");
            builder.AddAttribute(3, "style", "padding-bottom:20px;");
            builder.OpenComponent<TelerikButton>(4);
            builder.AddComponentParameter(5, "Icon", FontIcon.X);
            builder.AddComponentParameter(6, "FillMode", "flat");
            builder.AddComponentParameter(7, "Rounded", "md");
            builder.AddComponentParameter(8, "Size", "lg");
            builder.AddComponentParameter(9, "ThemeColor", "base");
            builder.AddComponentParameter(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCloseMenuClicked));
            builder.AddComponentParameter(11, "Class", "drawer-close-button");
            builder.CloseComponent();
            builder.AddContent(12, " ");
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "navigationHeaderTitle");
            builder.AddContent(15, ClientLoc.GetRegisterNavigationNavigationTitle());
            builder.CloseElement();
            builder.CloseElement();

            foreach (var item in MenuItems)
            {
                builder.OpenElement(16, "dt");
                builder.AddAttribute(17, "onpointerdown", EventCallback.Factory.Create<PointerEventArgs>(this, () => OnButtonTouch(item)));
                builder.AddAttribute(18, "onpointerup", EventCallback.Factory.Create<PointerEventArgs>(this, OnButtonRelease));
                builder.AddAttribute(19, "onpointercancel", EventCallback.Factory.Create<PointerEventArgs>(this, OnButtonRelease));

                builder.OpenComponent<TelerikButton>(20);
                // Reference comparison picks the highlighted entry, so only the exact instance
                // stored by OnButtonTouch is marked, even if two entries hold equal values.
                builder.AddComponentParameter(21, "Class", ReferenceEquals(ClickedMenuItem, item) ? "navigationButton clickedNavigationButton" : "navigationButton");
                builder.AddComponentParameter(22, "FillMode", "flat");
                builder.AddComponentParameter(23, "Rounded", "md");
                builder.AddComponentParameter(24, "Size", "lg");
                builder.AddComponentParameter(25, "ThemeColor", "base");
                builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMenuItemClicked(item)));
                builder.AddComponentParameter(27, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(0, "img");
                    // The icon path is built from item.Icon under the static content of
                    // miteRen.Common.UI; for example, Icon "invoice" gives
                    // _content/miteRen.Common.UI/ico/invoice.svg.
                    content.AddAttribute(1, "src", "_content/miteRen.Common.UI/ico/" + item.Icon + ".svg");
                    content.AddAttribute(2, "class", "menu-icon");
                    content.CloseElement();
                    content.AddMarkupContent(3, " ");
                    content.OpenElement(4, "span");
                    content.AddAttribute(5, "class", "navigationButtonCaption");
                    content.AddContent(6, item.Text);
                    content.CloseElement();
                }));
                builder.CloseComponent();

                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Bottom controls of the side panel, in order: zoom out, current zoom and zoom in; then
        /// exit, language selector, remote access, fullscreen (outside mobile) and settings; then
        /// the version text. Sequence bases step by 10 because AddToolButton uses its base plus up
        /// to 4.
        /// </summary>
        private void BuildBottomArea(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "BottomArea");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "BottomButtons");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "ZoomGroup");
            AddToolButton(builder, 10, EventCallback.Factory.Create<MouseEventArgs>(this, ZoomOut), ClientLoc.GetButtonsZoomOut(), "zoom-out");
            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "class", "ZoomLabel");
            // Shows the decimal zoom with a multiplication sign, for example 1.1×. It is formatted
            // with the current culture, so some cultures show a comma.
            builder.AddContent(22, $"{ViewModel.DisplayZoom}×");
            builder.CloseElement();
            AddToolButton(builder, 30, EventCallback.Factory.Create<MouseEventArgs>(this, ZoomIn), ClientLoc.GetButtonsZoomIn(), "zoom-in");
            builder.CloseElement();

            builder.OpenElement(40, "div");
            builder.AddAttribute(41, "class", "ButtonGroup");
            AddToolButton(builder, 50, EventCallback.Factory.Create<MouseEventArgs>(this, Exit), ClientLoc.GetButtonsExit(), "close-solid");
            builder.OpenComponent<CultureSelectorButton>(60);
            builder.AddComponentParameter(61, "Class", "ZoomButton");
            builder.AddComponentParameter(62, "OnLanguageSelected", EventCallback.Factory.Create<string>(this, OnLanguageSelected));
            builder.AddComponentParameter(63, "Title", ClientLoc.GetButtonsLanguages());
            builder.CloseComponent();
            AddToolButton(builder, 70, EventCallback.Factory.Create<MouseEventArgs>(this, OpenISL), ClientLoc.GetButtonsRemoteAccess(), "screen");
            // The fullscreen button is rendered only outside mobile. It has its own sequence
            // numbers, so leaving it out does not shift the buttons after it.
            if (!MobileHelper.IsMobile)
            {
                builder.OpenComponent<FullScreenButton>(80);
                builder.AddComponentParameter(81, "Class", "ZoomButton");
                builder.AddComponentParameter(82, "Title", ClientLoc.GetButtonsFullscreen());
                builder.AddComponentParameter(83, "Flat", true);
                builder.CloseComponent();
            }
            AddToolButton(builder, 90, EventCallback.Factory.Create<MouseEventArgs>(this, OpenSettings), ClientLoc.GetButtonsSettings(), "settings");
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(100, "span");
            builder.AddAttribute(101, "class", "Version");
            builder.AddContent(102, Version.ToString());
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Renders a flat button with a tooltip title and an SVG icon from the miteRen.Common.UI
        /// static content, using sequence through sequence+4. The icon name goes into raw markup,
        /// so it must be a plain file name; every caller here passes a literal such as zoom-in.
        /// </summary>
        private static void AddToolButton(RenderTreeBuilder builder, int sequence, EventCallback<MouseEventArgs> onClick, string title, string icon)
        {
            builder.OpenComponent<SFlatButton>(sequence);
            builder.AddComponentParameter(sequence + 1, "Class", "ZoomButton");
            builder.AddComponentParameter(sequence + 2, "OnClick", onClick);
            builder.AddComponentParameter(sequence + 3, "Title", title);
            builder.AddComponentParameter(sequence + 4, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(0, $"<img class=\"tool-button\" src=\"_content/miteRen.Common.UI/ico/{icon}.svg\">")));
            builder.CloseComponent();
        }
    }
}
