/*
 * Runs the register's first-run setup as a Telerik wizard with these steps: certificate selection,
 * POS hardware, view settings (desktop only) and a closing screen. OnInitializedAsync requests
 * Bluetooth permission and loads the certificate state, the starting step and the printer list,
 * and the render tree picks one of four views from CertState and SettingsWizardStep. The child
 * components report changes through CertChanged and OnPrinterSet, which reload the same state that
 * enables or disables later steps and buttons. Finish raises OnSetupFinished, and an
 * initialization exception raises OnSetupError after the error view is set.
 */
using AutoMapper;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Models;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Domain;
using miteRen.Device.Common.Interfaces;
using miteRen.Presentation.Client.Shared.Components.Print;
using miteRen.Presentation.Client.Shared.Components.Startup;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    /// <summary>
    /// Builds its markup by hand in BuildRenderTree instead of from Razor markup, so every element
    /// and component below is emitted through RenderTreeBuilder calls.
    /// </summary>
    public class SettingsWizard : AppContextBase
    {


        /// <summary>
        /// Filled only in the catch of OnInitializedAsync and shown by both error views; it starts
        /// empty so those views never render null text.
        /// </summary>
        private string ErrorMessage { get; set; } = string.Empty;
        private string ErrorCallStack { get; set; }
        /// <summary>
        /// Assigned by the reference capture on the certificate step each time that component is
        /// rendered.
        /// </summary>
        private CertificateSelectionContainer CertificateSelectionContainer { get; set; }

        [Inject] private IViewSettingsService ViewSettings { get; set; }
        [Inject] private IBluetoothPermissionsService Permissions { get; set; }
        [Inject] private IPosAppContext AppContext { get; set; }
        [Inject] private IMediator Mediator { get; set; }
        [Inject] private IPosHardwareConfigurationService PosHardwareConfigurationService { get; set; }
        [Inject] private ICertificateProvider CertificateProvider { get; set; }
        [Inject] private ICertificateSelectionService CertificateSelectionService { get; set; }
        [Inject] private IFURSService FURSService { get; set; }
        [Inject] private IRegisterLoginService RegisterLoginService { get; set; }
        [Inject] private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer LocCommon { get; set; } = null!;
        [Inject] private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = null!;

        [Parameter]
        public EventCallback OnSetupFinished { get; set; }

        [Parameter]
        public EventCallback<Exception> OnSetupError { get; set; }

        /// <summary>
        /// Zero-based index of the visible step: 0 is the certificate step and 1 is hardware. Step
        /// 2 is view settings on desktop but the finish screen on mobile, and step 3 is finish on
        /// desktop. A value of -1 marks a failed initialization.
        /// </summary>
        private int SettingsWizardStep { get; set; } = 0;

        /// <summary>
        /// Stays null until OnInitializedAsync succeeds, and while it is null the component renders
        /// the loader instead of the wizard.
        /// </summary>
        private CertificateValidityResponseModel CertState { get; set; }
        /// <summary>
        /// Starts as an empty array so the Any() checks in rendering work before the printer list
        /// has loaded.
        /// </summary>
        private IEnumerable<PosDeviceInterfaceValueDto> Printers { get; set; } = Array.Empty<PosDeviceInterfaceValueDto>();

        /// <summary>
        /// Picks one of four views. With CertState loaded and a non-negative step it shows the
        /// wizard, and with a negative step it shows an alert. With CertState null and step -1 it
        /// shows plain error spans, and otherwise it shows the loader. Sequence numbers are fixed
        /// literals so Blazor's diffing can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (CertState != null)
            {
                if (SettingsWizardStep >= 0)
                {
                    builder.OpenComponent<TelerikWizard>(0);
                    builder.AddComponentParameter(1, "Class", "SettingsWizard");
                    builder.AddComponentParameter(2, "ShowPager", false);
                    builder.AddComponentParameter(3, "Value", SettingsWizardStep);
                    // Writes back any step change made by the wizard itself, so SettingsWizardStep
                    // and the displayed step stay equal.
                    builder.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<int>(this, value => SettingsWizardStep = value));
                    builder.AddAttribute(5, "WizardSteps", (RenderFragment)(steps =>
                    {
                        steps.OpenComponent<WizardStep>(6);
                        steps.AddComponentParameter(7, "Label", Loc.GetSettingsCertificate());
                        steps.AddAttribute(8, "Content", (RenderFragment)(content =>
                        {
                            content.OpenComponent<CertificateSelectionContainer>(10);
                            // The certificate component calls back into CertChanged, which reloads
                            // CertState and so re-evaluates every Disabled and Enabled flag that
                            // depends on IsSetAndValid.
                            content.AddComponentParameter(11, "CertStateChanged", EventCallback.Factory.Create(this, CertChanged));
                            content.AddComponentParameter(12, "CertState", CertState);
                            content.AddComponentParameter(13, "Width", "400px");
                            content.AddComponentReferenceCapture(14, value => CertificateSelectionContainer = (CertificateSelectionContainer)value);
                            content.CloseComponent();
                        }));
                        steps.CloseComponent();

                        steps.OpenComponent<WizardStep>(16);
                        steps.AddComponentParameter(17, "Label", Loc.GetPosHardwareDevices());
                        // The hardware step stays locked until a certificate is set and valid.
                        steps.AddComponentParameter(18, "Disabled", !CertState.IsSetAndValid);
                        steps.AddAttribute(19, "Content", (RenderFragment)(content =>
                        {
                            content.OpenComponent<PosHardwareComponent>(20);
                            // OnPrinterSet refreshes Printers, which unlocks the later steps and
                            // the Next button once at least one printer exists.
                            content.AddComponentParameter(21, "OnPrinterSet", EventCallback.Factory.Create(this, OnPrinterSet));
                            content.CloseComponent();
                        }));
                        steps.CloseComponent();

                        // Leaving this step out on mobile shifts the finish step from index 3 to
                        // index 2. The button logic below depends on that shift.
                        if (!MobileHelper.IsMobile)
                        {
                            steps.OpenComponent<WizardStep>(22);
                            steps.AddComponentParameter(23, "Label", Loc.GetSettingsView());
                            // Needs both a valid certificate and at least one printer, the same
                            // gate as the finish step.
                            steps.AddComponentParameter(24, "Disabled", !CertState.IsSetAndValid || !Printers.Any());
                            steps.AddAttribute(25, "Content", (RenderFragment)(content =>
                            {
                                content.OpenComponent<ScreenCenter>(26);
                                content.AddAttribute(27, "ChildContent", (RenderFragment)(center =>
                                {
                                    center.OpenComponent<ViewSettingsContainer>(28);
                                    center.CloseComponent();
                                }));
                                content.CloseComponent();
                            }));
                            steps.CloseComponent();
                        }

                        steps.OpenComponent<WizardStep>(29);
                        steps.AddComponentParameter(30, "Label", Loc.GetSettingsFinish());
                        steps.AddComponentParameter(31, "Disabled", !CertState.IsSetAndValid || !Printers.Any());
                        steps.AddAttribute(32, "Content", (RenderFragment)(content =>
                        {
                            content.OpenComponent<ScreenCenter>(33);
                            content.AddAttribute(34, "ChildContent", (RenderFragment)(center =>
                            {
                                center.OpenElement(35, "div");
                                center.AddAttribute(36, "class", "SetupComplete");
                                center.OpenElement(37, "h1");
                                center.AddContent(38, Loc.GetSettingsSetupFinished());
                                center.CloseElement();
                                center.OpenElement(40, "h2");
                                center.AddContent(41, Loc.GetSettingsContinueToLogin());
                                center.CloseElement();
                                center.CloseElement();
                            }));
                            content.CloseComponent();
                        }));
                        steps.CloseComponent();
                    }));
                    // The buttons come from SettingsWizardStep and not from the template's context
                    // value, so they follow this component's own index.
                    builder.AddAttribute(42, "WizardButtons", (RenderFragment<int>)(context => buttons =>
                    {
                        // On the first step only Next is shown, and it is enabled only when the
                        // certificate is set and valid.
                        if (SettingsWizardStep == 0)
                        {
                            buttons.OpenComponent<SPrimaryButton>(43);
                            buttons.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNextClick));
                            buttons.AddComponentParameter(45, "Class", "WizardButton");
                            buttons.AddComponentParameter(46, "Enabled", CertState.IsSetAndValid);
                            buttons.AddAttribute(47, "ChildContent", (RenderFragment)(text => text.AddContent(48, LocCommon.GetButtonsbtnNext())));
                            buttons.CloseComponent();
                        }
                        else if ((MobileHelper.IsMobile && SettingsWizardStep < 2) || (!MobileHelper.IsMobile && SettingsWizardStep < 3))
                        {
                            // Middle steps show Back and Next. On desktop, step 2 passes the test
                            // 2 < 3 and gets these buttons. On mobile, step 2 fails 2 < 2 and
                            // falls through to the Finish pair.
                            buttons.OpenComponent<SWhiteButton>(49);
                            buttons.AddComponentParameter(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackClick));
                            buttons.AddComponentParameter(51, "Class", "WizardButton");
                            buttons.AddAttribute(52, "ChildContent", (RenderFragment)(text => text.AddContent(53, LocCommon.GetButtonsbtnBack())));
                            buttons.CloseComponent();
                            buttons.OpenComponent<SPrimaryButton>(55);
                            buttons.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNextClick));
                            buttons.AddComponentParameter(57, "Class", "WizardButton");
                            // Next on middle steps depends only on printers being present, because
                            // the certificate was already required to leave step 0.
                            buttons.AddComponentParameter(58, "Enabled", Printers.Any());
                            buttons.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddContent(60, LocCommon.GetButtonsbtnNext())));
                            buttons.CloseComponent();
                        }
                        else
                        {
                            // The last step replaces Next with Finish, which hands control back to
                            // the parent through OnSetupFinished.
                            buttons.OpenComponent<SWhiteButton>(61);
                            buttons.AddComponentParameter(62, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackClick));
                            buttons.AddComponentParameter(63, "Class", "WizardButton");
                            buttons.AddAttribute(64, "ChildContent", (RenderFragment)(text => text.AddContent(65, LocCommon.GetButtonsbtnBack())));
                            buttons.CloseComponent();
                            buttons.OpenComponent<SPrimaryButton>(67);
                            buttons.AddComponentParameter(68, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFinishClick));
                            buttons.AddComponentParameter(69, "Class", "WizardButton");
                            buttons.AddAttribute(70, "ChildContent", (RenderFragment)(text => text.AddContent(71, Loc.GetSettingsFinish())));
                            buttons.CloseComponent();
                        }
                    }));
                    builder.CloseComponent();
                }
                else
                {
                    // Reached when the certificate state loaded but the step is negative, for
                    // example when the loaded step value itself is negative. The fixed height and
                    // overflow keep a long stack trace scrollable.
                    builder.OpenElement(72, "div");
                    builder.AddAttribute(73, "class", "alert alert-danger");
                    builder.AddAttribute(74, "style", "max-height:300px;overflow-y:auto;overflow-x:clip;max-width:95%");
                    builder.AddAttribute(75, "role", "alert");
                    builder.OpenElement(76, "p");
                    builder.AddContent(77, ErrorMessage);
                    builder.CloseElement();
                    builder.OpenElement(79, "p");
                    builder.AddContent(80, ErrorCallStack);
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else if (SettingsWizardStep == -1)
            {
                // The catch in OnInitializedAsync sets step -1 without touching CertState, so a
                // failure before loading shows these spans rather than the alert.
                builder.OpenElement(81, "span");
                builder.AddContent(82, ErrorMessage);
                builder.CloseElement();
                builder.OpenElement(84, "span");
                builder.AddContent(85, ErrorCallStack);
                builder.CloseElement();
            }
            else
            {
                builder.OpenComponent<TelerikLoader>(86);
                builder.AddComponentParameter(87, "Class", "loader-indicator");
                builder.AddComponentParameter(88, "Type", LoaderType.InfiniteSpinner);
                builder.AddComponentParameter(89, "Size", "lg");
                builder.CloseComponent();
                builder.OpenElement(91, "h3");
                builder.AddContent(92, Loc.GetInitializationWizard());
                builder.CloseElement();
            }
            // The style block is emitted in every state, so the wizard, loader and error views
            // share the same class definitions.
            builder.AddMarkupContent(93, "<style>\r\n    .SettingsWizard {\r\n        width: 100%;\r\n        padding: 0 0 60px 0;\r\n        height: inherit;\r\n    }\r\n\r\n    .WizardButton {\r\n        width: 75px;\r\n    }\r\n\r\n    .Label {\r\n        display: block;\r\n    }\r\n\r\n    .Error {\r\n        display: block;\r\n        font-size: medium;\r\n        font-weight: bold;\r\n    }\r\n\r\n    .SetupComplete {\r\n        text-align: center;\r\n    }\r\n\r\n    a[aria-selected=\"true\"] > span.k-step-indicator {\r\n        background-color: #0072BC !important;\r\n        border-color: #0072BC !important;\r\n    }\r\n\r\n    li.k-step-done > a > span.k-step-indicator {\r\n        background-color: #0072BC !important;\r\n        border-color: #0072BC !important;\r\n    }\r\n\r\n    div.k-selected > span.k-progress-status-wrap {\r\n        background-color: #0072BC !important;\r\n        border-color: #0072BC !important;\r\n    }\r\n\r\n    .loader-indicator {\r\n        color: #0072BC;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Each await runs in turn, so a failure in any call skips the rest and goes straight to
        /// the error path.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Permission is requested before any state is loaded, so a failure here also
                // leaves CertState null and ends in the error view.
                await Permissions.CheckAndRequestBluetoothPermission();

                CertificateValidityResponseModel certState = default;
                certState = await CertificateSelectionService.IsCertificateSetAndValid();
                int wizardStep = await RegisterLoginService.RequestWizardStep();
                // Printers is assigned before CertState, so when the wizard first appears the
                // printer-dependent flags already reflect the loaded list.
                Printers = await PosHardwareConfigurationService.GetPrinters();

                // CertState and the step are set together on the renderer's context, so no render
                // sees a loaded certificate paired with the default step 0.
                await InvokeAsync(() =>
                {
                    CertState = certState;
                    SettingsWizardStep = wizardStep;
                });
            }
            catch (Exception ex)
            {
                // Records the error on the renderer's context before the parent is notified, so
                // the error view is already in place when OnSetupError runs.
                await InvokeAsync(() =>
                {
                    SettingsWizardStep = -1;
                    ErrorMessage = ex.Message;
                    ErrorCallStack = ex.StackTrace;
                });
                await OnSetupError.InvokeAsync(ex);
            }
        }

        /// <summary>
        /// Moving on from the hardware step asks RegisterLoginService for the furthest step
        /// allowed. For example, at step 1 a reply of 1 keeps the wizard on step 1, while a reply
        /// of 2 or more moves it to step 2. Every other step advances without asking.
        /// </summary>
        private async Task OnNextClick()
        {
            if (SettingsWizardStep == 1)
            {
                var lastAllowedStep = await RegisterLoginService.RequestWizardStep();
                if (lastAllowedStep >= SettingsWizardStep + 1)
                    SettingsWizardStep++;
            }
            else
                SettingsWizardStep++;
        }

        /// <summary>
        /// Decrements with no lower bound; step 0 never renders a Back button, so this is not
        /// reached from the first step.
        /// </summary>
        private void OnBackClick()
        {
            SettingsWizardStep--;
        }

        private Task OnFinishClick()
        {
            // Returns the parent's task, so the Finish click completes only after the parent's
            // handler completes.
            return OnSetupFinished.InvokeAsync();
        }

        /// <summary>
        /// Rechecks the certificate through the selection service rather than trusting the child's
        /// data. The EventCallback created with this component as receiver re-renders it
        /// afterwards.
        /// </summary>
        private async Task CertChanged()
        {
            CertState = await CertificateSelectionService.IsCertificateSetAndValid();
        }

        private async Task OnPrinterSet()
        {
            // Reloads the full printer list from the configuration service instead of adding the
            // single printer that was just set.
            Printers = await PosHardwareConfigurationService.GetPrinters();
        }
    }
}
