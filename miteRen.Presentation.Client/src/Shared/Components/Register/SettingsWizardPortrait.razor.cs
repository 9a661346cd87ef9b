/*
 * Shows a first-run setup wizard for a portrait layout. On initialization it asks for Bluetooth
 * permission, then loads the certificate validity, the stored wizard step and the configured
 * printers. It renders one of three states: an error panel if any of those calls threw, a spinner
 * while the certificate state is still null, or else a three-step wizard. The certificate and
 * printer steps refresh their state through callbacks from child components, and that state
 * decides whether Next is enabled. Finishing re-reads the stored step from the register login
 * service and raises OnSetupFinished only when that step is 2 or more.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Interfaces;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class SettingsWizardPortrait : ComponentBase
{
    /// <summary>
    /// Added at the end of every render path, so these classes apply to the error, loading and
    /// wizard states alike.
    /// </summary>
    private const string WizardStyles =
        "<style>\r\n" +
        "    .settings-wizard-portrait {\r\n" +
        "        height: 100%;\r\n" +
        "    }\r\n\r\n" +
        "    .settings-wizard-portrait .s-wizard__content {\r\n" +
        "        overflow-y: auto;\r\n" +
        "    }\r\n\r\n" +
        "    .settings-wizard-complete {\r\n" +
        "        text-align: center;\r\n" +
        "    }\r\n\r\n" +
        "    .settings-wizard-complete-title {\r\n" +
        "        font-size: 16px;\r\n" +
        "        font-weight: 500;\r\n" +
        "    }\r\n\r\n" +
        "    .settings-wizard-complete-detail {\r\n" +
        "        font-size: 14px;\r\n" +
        "    }\r\n\r\n" +
        "    .settings-wizard-error {\r\n" +
        "        max-width: 95%;\r\n" +
        "        max-height: 300px;\r\n" +
        "        overflow-x: clip;\r\n" +
        "        overflow-y: auto;\r\n" +
        "    }\r\n\r\n" +
        "    .settings-wizard-loading {\r\n" +
        "        display: flex;\r\n" +
        "        height: 100%;\r\n" +
        "        align-items: center;\r\n" +
        "        justify-content: center;\r\n" +
        "        flex-direction: column;\r\n" +
        "        gap: 10px;\r\n" +
        "    }\r\n\r\n" +
        "    .loader-indicator {\r\n" +
        "        color: #0072BC;\r\n" +
        "    }\r\n" +
        "</style>";

    /// <summary>
    /// Raised from CompleteSetupAsync, and only when the stored wizard step is at least 2.
    /// </summary>
    [Parameter]
    public EventCallback OnSetupFinished { get; set; }

    /// <summary>
    /// Raised after a failed initialization, once the error panel state has been set.
    /// </summary>
    [Parameter]
    public EventCallback<Exception> OnSetupError { get; set; }

    [Inject]
    private IViewSettingsService ViewSettings { get; set; }

    [Inject]
    private IBluetoothPermissionsService Permissions { get; set; }

    [Inject]
    private IPosHardwareConfigurationService PosHardwareConfigurationService { get; set; }

    [Inject]
    private ICertificateSelectionService CertificateSelectionService { get; set; }

    [Inject]
    private IRegisterLoginService RegisterLoginService { get; set; }

    [Inject]
    private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// When true, the error panel takes precedence over every other render state, and nothing in
    /// this component sets it back to false.
    /// </summary>
    private bool InitializationFailed { get; set; }

    private string ErrorMessage { get; set; } = string.Empty;

    private string ErrorCallStack { get; set; }

    /// <summary>
    /// Index of the current wizard step: 0 is the certificate step, 1 the printers step and 2 the
    /// finish step. It is seeded from the stored step and then updated through the wizard's
    /// CurrentStepChanged callback.
    /// </summary>
    private int SettingsWizardStep { get; set; }

    /// <summary>
    /// Null also serves as the loading flag: the spinner stays until initialization assigns a
    /// value.
    /// </summary>
    private CertificateValidityResponseModel CertState { get; set; }

    /// <summary>
    /// Starts empty, so the printers step keeps Next disabled until at least one printer has been
    /// loaded.
    /// </summary>
    private IEnumerable<PosDeviceInterfaceValueDto> Printers { get; set; } = [];

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The flag must be checked first, because a failed initialization leaves CertState null
        // and would otherwise show the spinner forever.
        if (InitializationFailed)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "alert alert-danger settings-wizard-error");
            builder.AddAttribute(2, "role", "alert");
            builder.OpenElement(3, "p");
            builder.AddContent(4, ErrorMessage);
            builder.CloseElement();
            builder.AddMarkupContent(5, "\r\n        ");
            builder.OpenElement(6, "p");
            builder.AddContent(7, ErrorCallStack);
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (CertState is null)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "settings-wizard-loading");
            builder.OpenComponent<TelerikLoader>(10);
            builder.AddComponentParameter(11, "Class", "loader-indicator");
            builder.AddComponentParameter(12, "Type", LoaderType.InfiniteSpinner);
            builder.AddComponentParameter(13, "Size", "lg");
            builder.CloseComponent();
            builder.AddMarkupContent(14, "\r\n        ");
            builder.OpenElement(15, "h3");
            builder.AddContent(16, Loc.GetInitializationWizard());
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenComponent<SWizard>(17);
            builder.AddComponentParameter(18, "Class", "settings-wizard-portrait");
            // On the last step the Next button reads the finish text; null on the other steps
            // leaves the wizard's default caption.
            builder.AddComponentParameter(19, "NextText", SettingsWizardStep == 2 ? Loc.GetSettingsFinish() : null);
            builder.AddComponentParameter(20, "Completed", EventCallback.Factory.Create(this, CompleteSetupAsync));
            // CurrentStep and CurrentStepChanged act as a two-way binding, so navigation inside
            // the wizard writes back to SettingsWizardStep.
            builder.AddComponentParameter(21, "CurrentStep", SettingsWizardStep);
            builder.AddComponentParameter(22, "CurrentStepChanged", EventCallback.Factory.Create<int>(this, step => SettingsWizardStep = step));
            builder.AddComponentParameter(23, "ChildContent", (RenderFragment)(wizardBuilder =>
            {
                wizardBuilder.OpenComponent<SWizardStep>(24);
                wizardBuilder.AddComponentParameter(25, "Title", Loc.GetSettingsCertificate());
                // Leaving the certificate step requires a valid certificate, and CertChanged
                // refreshes this value after the child reports a change.
                wizardBuilder.AddComponentParameter(26, "NextEnabled", CertState.IsSetAndValid);
                wizardBuilder.AddComponentParameter(27, "ChildContent", (RenderFragment)(stepBuilder =>
                {
                    stepBuilder.OpenComponent<SettingsTaxOfficePortrait>(29);
                    stepBuilder.AddComponentParameter(30, "CertificateStateChanged", EventCallback.Factory.Create(this, CertChanged));
                    stepBuilder.CloseComponent();
                }));
                wizardBuilder.CloseComponent();
                wizardBuilder.AddMarkupContent(31, "\r\n\r\n        ");

                wizardBuilder.OpenComponent<SWizardStep>(32);
                wizardBuilder.AddComponentParameter(33, "Title", Loc.GetPosHardwareDevices());
                // Any loaded printer enables Next; for example, an empty list from GetPrinters
                // keeps the user on this step.
                wizardBuilder.AddComponentParameter(34, "NextEnabled", Printers.Any());
                wizardBuilder.AddComponentParameter(35, "ChildContent", (RenderFragment)(stepBuilder =>
                {
                    stepBuilder.OpenComponent<SettingsPrintersAndScannersPortrait>(36);
                    stepBuilder.AddComponentParameter(37, "DevicesChanged", EventCallback.Factory.Create(this, OnPrinterSet));
                    stepBuilder.CloseComponent();
                }));
                wizardBuilder.CloseComponent();
                wizardBuilder.AddMarkupContent(38, "\r\n\r\n        ");

                wizardBuilder.OpenComponent<SWizardStep>(39);
                wizardBuilder.AddComponentParameter(40, "Title", Loc.GetSettingsFinish());
                // The finish step is left out of the progress indicator and has no title, so it
                // shows only the confirmation content.
                wizardBuilder.AddComponentParameter(41, "ShowInProgress", false);
                wizardBuilder.AddComponentParameter(42, "ShowTitle", false);
                wizardBuilder.AddComponentParameter(43, "ChildContent", (RenderFragment)(stepBuilder =>
                {
                    stepBuilder.OpenComponent<ScreenCenter>(44);
                    stepBuilder.AddComponentParameter(45, "Class", "settings-wizard-complete");
                    stepBuilder.AddComponentParameter(46, "ChildContent", (RenderFragment)(centerBuilder =>
                    {
                        centerBuilder.OpenComponent<SCheck>(47);
                        centerBuilder.AddComponentParameter(48, "Selected", true);
                        centerBuilder.AddComponentParameter(49, "Size", 40);
                        centerBuilder.AddComponentParameter(50, "Color", "#A3B71C");
                        centerBuilder.CloseComponent();
                        centerBuilder.AddMarkupContent(51, "\r\n                ");
                        centerBuilder.OpenElement(52, "span");
                        centerBuilder.AddAttribute(53, "class", "settings-wizard-complete-title");
                        centerBuilder.AddContent(54, Loc.GetSettingsSetupFinished());
                        centerBuilder.CloseElement();
                        centerBuilder.AddMarkupContent(55, "\r\n                ");
                        centerBuilder.OpenElement(56, "span");
                        centerBuilder.AddAttribute(57, "class", "settings-wizard-complete-detail");
                        centerBuilder.AddContent(58, Loc.GetSettingsContinueToLogin());
                        centerBuilder.CloseElement();
                    }));
                    stepBuilder.CloseComponent();
                }));
                wizardBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.AddMarkupContent(59, WizardStyles);
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Permission is requested before any data is loaded; if this call throws, the catch
            // block shows the error panel and nothing else is loaded.
            await Permissions.CheckAndRequestBluetoothPermission();
            var certState = await CertificateSelectionService.IsCertificateSetAndValid();

            int wizardStep = await RegisterLoginService.RequestWizardStep();
            var printers = await PosHardwareConfigurationService.GetPrinters();
            // All three values are assigned together on the renderer's context, so no render sees
            // CertState set without the matching step and printers.
            await InvokeAsync(() =>
            {
                CertState = certState;

                SettingsWizardStep = wizardStep;

                Printers = printers;

            });

        }
        catch (Exception ex)
        {
            // Stores the message and stack trace for the error panel before the parent is
            // notified.
            await InvokeAsync(() =>
            {
                InitializationFailed = true;
                ErrorMessage = ex.Message;
                ErrorCallStack = ex.StackTrace;
            });

            await OnSetupError.InvokeAsync(ex);
        }
    }


    /// <summary>
    /// Queries validity again instead of reading anything from the child's event; because the
    /// EventCallback targets this component, it re-renders afterwards and NextEnabled picks up the
    /// new value.
    /// </summary>
    private async Task CertChanged() => CertState = await CertificateSelectionService.IsCertificateSetAndValid();


    /// <summary>
    /// Reloads the printer list from the configuration service after the child reports a device
    /// change; the following re-render updates the printers step's NextEnabled.
    /// </summary>
    private async Task OnPrinterSet() => Printers = await PosHardwareConfigurationService.GetPrinters();

    /// <summary>
    /// Reads the persisted step rather than the local SettingsWizardStep; for example, a stored
    /// step of 1 makes this a no-op and the parent is not notified.
    /// </summary>
    private async Task CompleteSetupAsync()
    {
        var currentStep = await RegisterLoginService.RequestWizardStep();
        if (currentStep >= 2)
        {
            await OnSetupFinished.InvokeAsync();
        }
    }
}
