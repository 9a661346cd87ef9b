/*
 * Renders a certificate settings panel by building the Blazor render tree by hand. It shows a
 * spinner until the first render has run the inherited certificate initialization, then a card
 * list. When the base reports a server certificate, a card shows its alias with a button to switch
 * to it. A second card always shows a read-only input with the certificate name in use, its
 * expiry, any error, and a button that runs a connection test. Clicking the input opens the
 * certificate picker, saves the chosen id, resets the FURSService client and refreshes state.
 * First initialization, each successful switch or selection, and each test end by raising
 * CertificateStateChanged.
 */
namespace miteRen.Presentation.Client.Shared.Components.Register;

using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common;
using miteRen.Common.Models;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Card;
using miteRen.Device.Common.Model.Certificate;
using miteRen.Presentation.Client.Shared.Components.Startup;
using Telerik.Blazor.Components;

public class SettingsTaxOfficePortrait : CertificateSelectionBase {
    /// <summary>
    /// CSS for the loader, cards, selector input, validity and error text. The class names here
    /// must match the ones the render methods set.
    /// </summary>
    private const string Styles =
        "<style>\r\n" +
        "    .certificate-loader {\r\n" +
        "        display: flex;\r\n" +
        "        min-height: 160px;\r\n" +
        "        align-items: center;\r\n" +
        "        justify-content: center;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .certificate-loader-indicator {\r\n" +
        "        color: #0072BC !important;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .certificate-card-content {\r\n" +
        "        display: flex;\r\n" +
        "        flex: 1;\r\n" +
        "        min-width: 0;\r\n" +
        "        flex-direction: column;\r\n" +
        "        gap: 8px;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .certificate-card-title {\r\n" +
        "        font-weight: 500;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .certificate-card-value {\r\n" +
        "        min-width: 0;\r\n" +
        "        overflow: hidden;\r\n" +
        "        font-size: 16px;\r\n" +
        "        text-overflow: ellipsis;\r\n" +
        "        white-space: nowrap;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .certificate-selector {\r\n" +
        "        width: 100%;\r\n" +
        "        min-height: 52px;\r\n" +
        "        padding: 0 12px;\r\n" +
        "        border: 1px solid #A4A6A7;\r\n" +
        "        border-radius: 4px;\r\n" +
        "        background-color: #FFFFFF;\r\n" +
        "        cursor: pointer;\r\n" +
        "        font: inherit;\r\n" +
        "        text-overflow: ellipsis;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .certificate-selector:hover {\r\n" +
        "        border-color: #0072BC;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .certificate-selector:focus-visible {\r\n" +
        "        outline: none;\r\n" +
        "        box-shadow: 0 0 0 2px #91C8FF;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .certificate-selector::placeholder {\r\n" +
        "        color: #757575;\r\n" +
        "        opacity: 1;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .certificate-validity {\r\n" +
        "        font-size: 14px;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .certificate-error {\r\n" +
        "        color: #D82C25;\r\n" +
        "        font-size: 14px;\r\n" +
        "    }\r\n" +
        "</style>";

    /// <summary>
    /// Name picked in this session. In UsedCertificateName it outranks the stored state's alias,
    /// and it is cleared when the server certificate is activated.
    /// </summary>
    private string SelectedCertificateName { get; set; } = string.Empty;

    /// <summary>
    /// Raised with no payload, so the parent must re-read any state it needs.
    /// </summary>
    [Parameter]
    public EventCallback CertificateStateChanged { get; set; }

    [Inject]
    private FlexibleDialogService FlexibleDialogService { get; set; } = default!;

    [Inject]
    private CommonLocalizer CommonLoc { get; set; } = default!;

    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    /// <summary>
    /// Stays false until first-render initialization finishes; while false, BuildRenderTree shows
    /// only the spinner.
    /// </summary>
    private bool CertificateInitialized { get; set; }

    /// <summary>
    /// Reuses the settings label as a card title by trimming whitespace and then trailing colons;
    /// for example "Server certificate: " becomes "Server certificate".
    /// </summary>
    private string DetectedServerCertificateTitle => Loc.GetSettingsServerCertificate().Trim().TrimEnd(':');

    /// <summary>
    /// Picks the display name in order: the server alias when the server certificate is in use and
    /// the alias is non-empty, then the session selection, then the stored alias or id when the
    /// state is set. Otherwise it is empty and the input shows its placeholder. Example: no server
    /// use, no selection, state set with an empty alias and id "abc" gives "abc".
    /// </summary>
    private string UsedCertificateName {
        get {
            if (UsesServerCertificate && !string.IsNullOrEmpty(ServerCertificateAlias)) {
                return ServerCertificateAlias;
            }

            if (!string.IsNullOrEmpty(SelectedCertificateName)) {
                return SelectedCertificateName;
            }

            return CertificateState?.IsSet == true
                    ? !string.IsNullOrEmpty(CertificateState.CertificateAlias)
                        ? CertificateState.CertificateAlias
                        : CertificateState.CertificateId
                    : string.Empty;
        }
    }

    /// <summary>
    /// Sequence numbers are fixed literals shared by all the fragment methods below. Each must stay
    /// unique and unchanged between renders so Blazor's diff matches frames, so new frames need
    /// numbers not already used.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        if (!CertificateInitialized) {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "certificate-loader");
            builder.OpenComponent<TelerikLoader>(2);
            builder.AddComponentParameter(3, "Class", "certificate-loader-indicator");
            builder.AddComponentParameter(4, "Size", "lg");
            builder.AddComponentParameter(5, "Type", LoaderType.InfiniteSpinner);
            builder.CloseComponent();
            builder.CloseElement();
        } else {
            builder.OpenComponent<SCardList>(6);
            builder.AddAttribute(7, "ChildContent", new RenderFragment(RenderCards));
            builder.CloseComponent();
        }

        // Placed outside the if/else so the style block is present whether the loader or the cards
        // render.
        builder.AddMarkupContent(59, Styles);
    }

    /// <summary>
    /// The server card appears only when HasServerCertificate is true; the selection card that
    /// follows is always rendered.
    /// </summary>
    private void RenderCards(RenderTreeBuilder builder) {
        if (HasServerCertificate) {
            builder.OpenComponent<SMultiContentCard>(8);
            builder.AddAttribute(9, "HeaderContent", new RenderFragment(RenderServerCertificateHeader));
            builder.AddAttribute(19, "FooterContent", new RenderFragment(RenderServerCertificateFooter));
            builder.CloseComponent();
        }

        builder.OpenComponent<SMultiContentCard>(25);
        builder.AddAttribute(26, "ChildContent", new RenderFragment(RenderCertificateContent));
        builder.AddAttribute(54, "FooterContent", new RenderFragment(RenderCertificateFooter));
        builder.CloseComponent();
    }

    private void RenderServerCertificateHeader(RenderTreeBuilder builder) {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "certificate-card-content");
        builder.OpenElement(12, "span");
        builder.AddAttribute(13, "class", "certificate-card-title");
        builder.AddContent(14, DetectedServerCertificateTitle);
        builder.CloseElement();
        builder.OpenElement(16, "span");
        builder.AddAttribute(17, "class", "certificate-card-value");
        builder.AddContent(18, ServerCertificateAlias);
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderServerCertificateFooter(RenderTreeBuilder builder) {
        builder.OpenComponent<SCardButton>(20);
        builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UseServerCertificate));
        // Disabled while the server certificate is already in use, so the button can only switch
        // to it.
        builder.AddComponentParameter(22, "Enabled", !UsesServerCertificate);
        builder.AddAttribute(23, "ChildContent", new RenderFragment(content => content.AddContent(24, Loc.GetCertificateUse())));
        builder.CloseComponent();
    }

    /// <summary>
    /// When the server certificate is active, a bordered note sits above the selector. The selector
    /// still renders, so a different certificate can be picked.
    /// </summary>
    private void RenderCertificateContent(RenderTreeBuilder builder) {
        if (UsesServerCertificate) {
            builder.OpenComponent<SCardSection>(27);
            builder.AddComponentParameter(28, "SectionBorder", true);
            builder.AddAttribute(29, "ChildContent", new RenderFragment(section => {
                section.OpenElement(30, "span");
                section.AddAttribute(31, "class", "certificate-card-title");
                section.AddContent(32, Loc.GetCertificateUsedServer());
                section.CloseElement();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<SCardSection>(33);
        builder.AddComponentParameter(34, "SectionBorder", true);
        builder.AddAttribute(35, "ChildContent", new RenderFragment(RenderCertificateSelector));
        builder.CloseComponent();
    }

    private void RenderCertificateSelector(RenderTreeBuilder builder) {
        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "certificate-card-content");
        builder.OpenElement(38, "input");
        builder.AddAttribute(39, "type", "text");
        builder.AddAttribute(40, "class", "certificate-selector");
        // An empty value lets the placeholder show through.
        builder.AddAttribute(41, "value", UsedCertificateName);
        builder.AddAttribute(42, "placeholder", Loc.GetSettingsCertificate());
        builder.AddAttribute(43, "aria-label", Loc.GetCertificateSelect());
        // Readonly keeps the input from being typed into, so it acts as a button whose click opens
        // the picker.
        builder.AddAttribute(44, "readonly");
        builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectCertificate));
        builder.CloseElement();

        if (CertificateState?.IsSet == true) {
            // GetValueOrDefault means a missing expiry still renders, formatted from the type's
            // default value.
            var expirationDate = CertificateState.ExpirationDate.GetValueOrDefault();
            builder.OpenElement(46, "span");
            builder.AddAttribute(47, "class", "certificate-validity");
            // Date and time use the current culture's short formats, joined by a space.
            builder.AddContent(48, Loc.GetCertificateValidUntil(expirationDate.ToShortDateString() + " " + expirationDate.ToShortTimeString()));
            builder.CloseElement();
        }

        // The error line needs all three: state set, state invalid and a non-empty message. It is
        // prefixed with the common error label and ": ".
        if (CertificateState?.IsSet == true && !CertificateState.IsValid && !string.IsNullOrEmpty(CertificateState.ErrorMessage)) {
            builder.OpenElement(49, "span");
            builder.AddAttribute(50, "class", "certificate-error");
            builder.AddContent(51, CommonLoc.GetCommonTextError());
            builder.AddContent(52, ": ");
            builder.AddContent(53, CertificateState.ErrorMessage);
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    private void RenderCertificateFooter(RenderTreeBuilder builder) {
        builder.OpenComponent<SCardButton>(55);
        builder.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, TestCertificate));
        builder.AddAttribute(57, "ChildContent", new RenderFragment(content => content.AddContent(58, Loc.GetSettingsFURSPingServer())));
        builder.CloseComponent();
    }

    /// <summary>
    /// Initialization runs after the first render, so the spinner is visible while it runs. The
    /// flag is set before StateHasChanged so that re-render shows the cards, and only then is the
    /// parent notified.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender) {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender) {
            await InitializeCertificateSelectionAsync();
            CertificateInitialized = true;
            await InvokeAsync(StateHasChanged);
            await CertificateStateChanged.InvokeAsync();
        }
    }

    private async Task UseServerCertificate() {
        // When activation reports failure, nothing is cleared and no event is raised.
        if (!await ActivateServerCertificateAsync()) {
            return;
        }

        // Clearing the session name keeps a stale selection from showing if the server alias is
        // empty or the server certificate stops being used.
        SelectedCertificateName = string.Empty;
        await CertificateStateChanged.InvokeAsync();
    }

    private async Task SelectCertificate() {
        PosCertificateItem? certificate;
        try {
            certificate = await CertificateSelectionService.SelectCertificate();
        } catch (UserFriendlyException e) {
            await FlexibleDialogService.ShowMessageBox(CommonLoc.GetCommonTextError(), e.UserMessage ?? e.Message);
            return;
        }
        // A null result or an empty id ends silently, without saving, resetting or notifying.
        if (certificate == null) {
            return;
        }

        // A null Id is coalesced to empty so that the check below covers both cases.
        var certificateId = certificate.Id ?? string.Empty;
        if (string.IsNullOrEmpty(certificateId)) {
            return;
        }

        // The configuration is saved before the displayed name changes. The client reset and the
        // state refresh follow, so the event fires only after all of them finish.
        await SaveCertificateConfigurationAsync(certificateId);
        // Falls back to the id when the certificate has no name, so the input never goes blank
        // after a successful pick.
        SelectedCertificateName = !string.IsNullOrEmpty(certificate.Name) ? certificate.Name : certificateId;
        FURSService.ResetClient();
        await RefreshCertificateStateAsync();
        await CertificateStateChanged.InvokeAsync();
    }

    /// <summary>
    /// The parent is notified whatever the result, before the message box is awaited.
    /// </summary>
    private async Task TestCertificate() {
        var pingSucceeded = await TestCertificateAsync();
        await CertificateStateChanged.InvokeAsync();

        // Joins the success or failure label with FURSService.Message, separated by a space and a
        // newline.
        string message = pingSucceeded
            ? Loc.GetSettingsFURSSuccess() + " \n" + FURSService.Message
            : Loc.GetSettingsFURSFail() + " \n" + FURSService.Message;
        await FlexibleDialogService.ShowMessageBox(Loc.GetSettingsFURSPing(), message);
    }
}
