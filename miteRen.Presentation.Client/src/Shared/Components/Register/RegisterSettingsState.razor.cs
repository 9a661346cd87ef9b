/*
 * Builds a settings screen in code. The screen is a full-width left/right layout whose left side
 * holds a menu button with a title and a tab strip. The tabs cover certificate selection,
 * hardware, company information, parameters, tile schemas and upgrade, plus a password-gated
 * service tab on mobile only. Certificate validity is queried at initialization and queried again
 * whenever the certificate container reports a change. In the service tab, each password box feeds
 * a handler that checks the text with SupportPassword.IsValid and then navigates, toggles
 * view-edit mode, or grants database access and navigates.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Models;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Layout.LeftRightLayout;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Shared.Components.Print;
using miteRen.Presentation.Client.Shared.Components.Startup;
using miteRen.Device.Common.Interfaces;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class RegisterSettingsState : ComponentBase
    {
        /// <summary>
        /// Emitted after the layout by BuildRenderTree. The .tab rule sizes the tab strip, which
        /// RenderTabStrip gives the class "tab".
        /// </summary>
        private const string StyleMarkup =
            "<style>\r\n    .Certificate {\r\n        width: 400px;\r\n    }\r\n\r\n    .tab {\r\n        width: 100%;\r\n        height: 100%;\r\n    }\r\n\r\n    .Label {\r\n        display: block;\r\n        padding-top: 15px;\r\n        padding-bottom: 5px;\r\n    }\r\n</style>";

        [Inject] private SupportDatabaseAccess DatabaseAccess { get; set; }
        [Inject] private ISupportService SupportService { get; set; }
        [Inject] private ICertificateProvider CertificateProvider { get; set; }
        [Inject] private ICertificateSelectionService CertificateSelectionService { get; set; }
        [Inject] private IPosPrintService printService { get; set; }
        [Inject] private ISDialogService DialogService { get; set; }
        [Inject] private IRegisterLoginService LoginService { get; set; }
        [Inject] private IPosInputModeService PosInputModeService { get; set; }
        [Inject] private IMediator Mediator { get; set; }
        [Inject] private CommonLocalizer CommonLoc { get; set; }
        [Inject] private ClientLocalizer Loc { get; set; }
        [Inject] private IFURSService FURSService { get; set; }

        /// <summary>
        /// Forwarded to the menu button's OnClick, where it is wrapped so a parameterless callback
        /// can accept MouseEventArgs.
        /// </summary>
        [Parameter]
        public EventCallback OnNavigationClicked { get; set; }

        /// <summary>
        /// The handlers check this cascaded model first and fall back to DeliveryNoteModel; when
        /// both are null they do not navigate or toggle anything.
        /// </summary>
        [CascadingParameter]
        public RegisterInvoiceViewModel InvoiceModel { get; set; }

        [CascadingParameter]
        public RegisterDeliveryNoteViewModel DeliveryNoteModel { get; set; }

        /// <summary>
        /// Stays null until OnInitializedAsync finishes, so the certificate container can receive
        /// null on the first render.
        /// </summary>
        private CertificateValidityResponseModel CertState { get; set; }

        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree, so it is null until the layout has
        /// rendered once.
        /// </summary>
        public LeftRightLayout LayoutRef { get; set; }
        /// <summary>
        /// Bound two-way to the service-module password box. Of the three password fields, only
        /// DatabasePassword is cleared after a successful confirm.
        /// </summary>
        private string EnteredPassword { get; set; } = string.Empty;
        private string EnteredPasswordViewEditing { get; set; } = string.Empty;
        private string DatabasePassword { get; set; } = string.Empty;

        /// <summary>
        /// Sequence numbers are fixed literals because Blazor's diffing matches frames by them.
        /// Renumbering them changes how existing components are reused.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<LeftRightLayout>(0);
            // Passed as a decimal, so the left pane takes the whole width.
            builder.AddComponentParameter(1, "LeftWidthPercent", 100m);
            builder.AddAttribute(2, "LeftContent", (RenderFragment)RenderLeftContent);
            builder.AddComponentReferenceCapture(3, value => LayoutRef = (LeftRightLayout)value);
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\r\n\r\n");
            builder.AddMarkupContent(5, StyleMarkup);
        }

        private void RenderLeftContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RegisterLayoutLeft>(0);
            builder.AddComponentParameter(1, "LayoutHeight", "calc(100vh / var(--zoom))");
            builder.AddComponentParameter(2, "FillAvailableHeight", true);
            // An empty fragment keeps the first row present but blank.
            builder.AddAttribute(3, "Row1", (RenderFragment)(_ => { }));
            builder.AddAttribute(4, "Row2", (RenderFragment)RenderNavigationRow);
            builder.AddAttribute(5, "Row3", (RenderFragment)RenderTabStrip);
            builder.CloseComponent();
        }

        private void RenderNavigationRow(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SFlatButton>(0);
            builder.AddComponentParameter(1, "Class", "btn-menu");
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNavigationClicked));
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(0, "<img src=\"_content/miteRen.Common.UI/ico/burger-menu.svg\" class=\"menu-button-icon\">")));
            builder.CloseComponent();

            builder.OpenElement(4, "span");
            builder.AddAttribute(5, "class", "navigationTitle");
            builder.AddContent(6, Loc.GetSettingsTitle());
            builder.CloseElement();
        }

        private void RenderTabStrip(RenderTreeBuilder builder)
        {
            builder.OpenComponent<STabStrip>(0);
            builder.AddComponentParameter(1, "Class", "tab");
            builder.AddAttribute(2, "ChildContent", (RenderFragment)RenderTabs);
            builder.CloseComponent();
        }

        private void RenderTabs(RenderTreeBuilder builder)
        {
            // Each tab is wrapped in its own region, so sequences 0–6 only need to be unique at
            // this level. Because of that, the mobile-only tab at 6 can appear or disappear
            // without disturbing how the other tabs are matched.
            AddTab(builder, 0, Loc.GetSettingsTaxOffice(), RenderCertificateSelection);
            AddTab(builder, 1, Loc.GetSettingsPrintersAndScanners(), RenderComponent<PosHardwareComponent>);
            AddTab(builder, 2, Loc.GetSettingsCompanyInformationTitle(), RenderComponent<CompanyInformation>);
            AddTab(builder, 3, Loc.GetSettingsParameters(), RenderComponent<ParameterSettings>);
            AddTab(builder, 4, Loc.GetSettingsButtonSchema(), RenderComponent<ClientTileSchemas>);
            AddTab(builder, 5, Loc.GetSettingsUpgradeUpgrade(), RenderComponent<UpgradeProgram>);

            // The service tab and its password handlers are reachable only when
            // MobileHelper.IsMobile is true.
            if (MobileHelper.IsMobile)
            {
                AddTab(builder, 6, Loc.GetAdminPanelServiceModuleTitle(), RenderServiceModule);
            }
        }

        /// <summary>
        /// The region restarts numbering, which lets every tab reuse inner sequences 0–2 without
        /// clashing.
        /// </summary>
        private static void AddTab(RenderTreeBuilder builder, int sequence, string title, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TabStripTab>(0);
            builder.AddComponentParameter(1, "Title", title);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders a component with no parameters. As a method group it converts to RenderFragment,
        /// so RenderComponent&lt;PosHardwareComponent&gt; can be passed straight to AddTab.
        /// </summary>
        private static void RenderComponent<TComponent>(RenderTreeBuilder builder) where TComponent : IComponent
        {
            builder.OpenComponent<TComponent>(0);
            builder.CloseComponent();
        }

        private void RenderCertificateSelection(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CertificateSelectionContainer>(0);
            // Created with this as receiver, so when CertChanged completes Blazor re-renders this
            // component and the refreshed CertState flows back into the container.
            builder.AddComponentParameter(1, "CertStateChanged", EventCallback.Factory.Create(this, CertChanged));
            builder.AddComponentParameter(2, "CertState", CertState);
            builder.AddComponentParameter(3, "Width", "400px");
            builder.CloseComponent();
        }

        private void RenderServiceModule(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "p");
            builder.OpenElement(1, "h5");
            builder.AddContent(2, Loc.GetAdminPanelServiceModuleTitle());
            builder.CloseElement();
            // Each setter lambda writes to the backing property, which is then passed back in as
            // Value on the next render, keeping the box and the field in sync.
            AddPasswordInput(builder, 3, EnteredPassword, value => EnteredPassword = value, OnServiceModuleConfirm, CommonLoc.GetButtonsbtnConfirm());
            builder.OpenElement(4, "h5");
            builder.AddContent(5, Loc.GetDatabaseViewerTitle());
            builder.CloseElement();
            AddPasswordInput(builder, 6, DatabasePassword, value => DatabasePassword = value, OnDatabaseViewerConfirm, Loc.GetDatabaseViewerOpen());
            // Both password groups share one p element. The view-edit group follows in a separate
            // paragraph after a br.
            builder.CloseElement();

            builder.AddMarkupContent(7, "<br>");

            builder.OpenElement(8, "p");
            builder.OpenElement(9, "h5");
            builder.AddContent(10, Loc.GetAdminPanelServiceModuleActionsViewEditModeTitle());
            builder.CloseElement();
            AddPasswordInput(builder, 11, EnteredPasswordViewEditing, value => EnteredPasswordViewEditing = value, OnViewEditingConfirm, CommonLoc.GetButtonsbtnConfirm());
            builder.CloseElement();
        }

        /// <summary>
        /// The text box and the button share onConfirm, so pressing Enter and clicking both run the
        /// same handler. The region keeps the inner sequences 0–8 local to each call, so one method
        /// serves sequences 3, 6 and 11 in RenderServiceModule.
        /// </summary>
        private void AddPasswordInput(RenderTreeBuilder builder, int sequence, string value, Action<string> valueChanged, Func<Task> onConfirm, string buttonText)
        {
            builder.OpenRegion(sequence);

            builder.OpenComponent<STextBox>(0);
            builder.AddComponentParameter(1, "PasswordMode", true);
            builder.AddComponentParameter(2, "Width", "150px");
            // The object argument from the key event is ignored, because the Func<Task> overload
            // of the factory discards it.
            builder.AddComponentParameter(3, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, onConfirm));
            builder.AddComponentParameter(4, "Value", value);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.CloseComponent();

            builder.OpenComponent<SPrimaryButton>(6);
            builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onConfirm));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(content => content.AddContent(0, buttonText)));
            builder.CloseComponent();

            builder.CloseRegion();
        }

        /// <summary>
        /// The base call runs first, then CertState is filled from the service before the first
        /// completed render.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            CertState = await CertificateSelectionService.IsCertificateSetAndValid();
        }

        private async Task PingServer()
        {
            if (await FURSService.Ping())
            {
                await DialogService.ShowMessageBox(Loc.GetSettingsFURSPing(), Loc.GetSettingsFURSSuccess() + " \n" + FURSService.Message);
            }
            else
            {
                await DialogService.ShowMessageBox(Loc.GetSettingsFURSPing(), Loc.GetSettingsFURSFail() + " \n" + FURSService.Message);
            }
        }

        /// <summary>
        /// The same query as at initialization, run again after the container signals that the
        /// certificate changed.
        /// </summary>
        private async Task CertChanged()
        {
            CertState = await CertificateSelectionService.IsCertificateSetAndValid();
        }

        private Task SendToSupport()
        {
            return SupportService.SendDataToSupport();
        }

        /// <summary>
        /// A valid password navigates through whichever cascaded model holds a NavigationManager;
        /// an invalid one shows an error dialog. The typed text is not cleared either way.
        /// </summary>
        private async Task OnServiceModuleConfirm()
        {
            if (SupportPassword.IsValid(EnteredPassword))
            {
                if (InvoiceModel != null)
                {
                    // forceLoad false keeps this a client-side route change without a full page
                    // reload.
                    InvoiceModel.NavigationManager.NavigateTo("/serviceModlue", false);
                }
                else if (DeliveryNoteModel != null)
                {
                    DeliveryNoteModel.NavigationManager.NavigateTo("/serviceModlue", false);
                }
            }
            else
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetAdminPanelPasswordIncorrect());
            }
        }

        /// <summary>
        /// No await is needed here, because each branch returns the dialog task directly.
        /// </summary>
        private Task OnViewEditingConfirm()
        {
            if (SupportPassword.IsValid(EnteredPasswordViewEditing))
            {
                if (InvoiceModel != null)
                {
                    // Flips the flag on every valid confirm: false becomes true, and a second
                    // valid confirm sets it back to false.
                    InvoiceModel.ParameterLoader.IsViewEditMode = !InvoiceModel.ParameterLoader.IsViewEditMode;
                }
                else if (DeliveryNoteModel != null)
                {
                    DeliveryNoteModel.ParameterLoader.IsViewEditMode = !DeliveryNoteModel.ParameterLoader.IsViewEditMode;
                }

                // The dialog is shown after any valid password, even when neither model is present
                // and nothing was toggled.
                return DialogService.ShowMessageBox(Loc.GetAdminPanelServiceModuleActionsViewEditModeTitle(), Loc.GetAdminPanelServiceModuleActionsViewEditModeEnabled());
            }
            else
            {
                return DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetAdminPanelPasswordIncorrect());
            }
        }

        private async Task OnDatabaseViewerConfirm()
        {
            // Returns early on a wrong password, leaving DatabasePassword, the grant and
            // navigation untouched.
            if (!SupportPassword.IsValid(DatabasePassword))
            {
                await DialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), Loc.GetAdminPanelPasswordIncorrect());
                return;
            }

            // The password is cleared before the grant, so the box is empty when the view
            // re-renders.
            DatabasePassword = string.Empty;
            // The grant is made before NavigateTo is called. If neither model is present, the
            // grant still happens but no navigation follows.
            DatabaseAccess.GrantAfterAuthorization();

            if (InvoiceModel != null)
                InvoiceModel.NavigationManager.NavigateTo("/support/database", false);
            else if (DeliveryNoteModel != null)
                DeliveryNoteModel.NavigationManager.NavigateTo("/support/database", false);
        }
    }
}
