/*
 * Renders a centered confirmation panel for an issued invoice, with an optional OK button, an
 * inline void link, and an email button that appears only when the email service reports an
 * address. Each button passes its click to an event callback supplied by the parent, so the
 * component neither voids nor emails anything itself. The cascaded invoice model and the static
 * register state decide which sections appear and what the OK button says. A trailing style
 * element carries the CSS, with the OK container's width spliced in from ButtonWidth. Void clicks
 * are guarded by an in-progress flag that disables the button while the parent callback runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Services.Email;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register;

#nullable disable

public class ConfirmVoidInvoice : ComponentBase
{
    /// <summary>
    /// The CSS is split at the OK container's width value: this half ends with "width: " and the
    /// next begins with ";", so the default ButtonWidth produces the rule "width: 100%;".
    /// </summary>
    private const string StyleBeforeButtonWidth =
        "\r\n    button.s-white-button.InvoiceVoidButton {\r\n        background: none;\r\n        padding: 0px;\r\n        border: none;\r\n        margin-top: -1.5px;\r\n        height: 45px;\r\n        box-shadow: none !important;\r\n    }\r\n\r\n" +
        "    .InvoiceVoidContainer {\n        padding-top: 30px;\r\n        text-align: center;\r\n        font: normal normal 500 14px/19px Open Sans;\r\n        letter-spacing: 0px;\r\n        color: #121212;\r\n    }\n\n" +
        "    .InvoiceVoidText {\n        font: normal normal 600 14px/19px Open Sans;\r\n        letter-spacing: 0px;\r\n        color: #D82C25;\r\n    }\r\n\r\n" +
        "    .InvoiceOkButtonContainer {\r\n        width: ";

    private const string StyleAfterButtonWidth =
        ";\r\n    }\r\n\r\n" +
        "    button.InvoiceOkButton {\r\n        height: 45px;\r\n        width:100%;\r\n        font: normal normal 600 18px/24px Open Sans !important;\r\n    }\r\n\r\n" +
        "    .InvoiceEmailContainer {\r\n        text-align: center;\r\n        font: normal normal 600 14px/19px Open Sans;\r\n        letter-spacing: 0px;\r\n        color: #121212;\r\n    }\r\n";

    [Parameter]
    public EventCallback OnVoidInvoice { get; set; }

    [Parameter]
    public EventCallback OnOkInvoice { get; set; }

    [Parameter]
    public EventCallback OnEmailInvoice { get; set; }

    /// <summary>
    /// Cascaded from an ancestor and dereferenced in BuildRenderTree without a null check, so an
    /// ancestor must supply it before the first render.
    /// </summary>
    [CascadingParameter]
    public RegisterInvoiceViewModel InvoiceModel { get; set; }

    [Inject]
    IEmailService EmailService { get; set; }

    [Inject]
    private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc { get; set; }

    [Inject]
    GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; }

    [Parameter]
    public bool VoidInvoiceEnabled { get; set; } = true;

    [Parameter]
    public string ButtonWidth { get; set; } = "100%";

    /// <summary>
    /// Stays true for the duration of one void callback; it both disables the void button and makes
    /// OnVoidClicked ignore repeated clicks.
    /// </summary>
    private bool VoidClickInProgress { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed per source position so Blazor's diffing can match frames
        // across renders; they must stay unique and must not be computed at render time.
        builder.OpenComponent<ScreenCenter>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(content =>
        {
            // The OK button is hidden only when login focus is PIN and the register also logs out
            // after issuing; every other combination shows it.
            if (InvoiceModel.LoginFocusMode != LoginFocusMode.PIN || !InvoiceModel.LogoutAfterIssuing)
            {
                content.OpenElement(2, "div");
                content.AddAttribute(3, "class", "InvoiceOkButtonContainer");
                content.OpenComponent<SPrimaryButton>(4);
                content.AddComponentParameter(5, "Class", "InvoiceOkButton");
                content.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnOkClicked));
                content.AddAttribute(7, "ChildContent", (RenderFragment)(okContent =>
                {
                    // After a completed invoice the button names the current cashier. When
                    // CurrentCashier is null, a null name is passed to the localizer.
                    okContent.AddContent(8, RegisterStateViewModel.RegisterState == RegisterInvoiceState.InvoiceCompleted
                        ? Loc.GetInvoicesPrintSameCashier(new object[] { InvoiceModel.LoginService.CurrentCashier?.Name })
                        : CommonLoc.GetButtonsbtnOk(System.Array.Empty<object>()));
                }));
                content.CloseComponent();
                content.CloseElement();
            }

            content.OpenElement(9, "div");
            content.AddAttribute(10, "class", "InvoiceVoidContainer");
            content.AddContent(11, Loc.GetInvoicesInvoiceVoidBeginning(System.Array.Empty<object>()));
            content.AddContent(12, " ");
            content.OpenComponent<SWhiteButton>(13);
            content.AddComponentParameter(14, "Shadow", false);
            content.AddComponentParameter(15, "FillMode", "flat");
            // Disabled either by the parent or while an earlier void click is still awaiting its
            // callback.
            content.AddComponentParameter(16, "Enabled", VoidInvoiceEnabled && !VoidClickInProgress);
            content.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnVoidClicked));
            content.AddComponentParameter(18, "Class", "InvoiceVoidButton");
            content.AddAttribute(19, "ChildContent", (RenderFragment)(voidContent =>
            {
                voidContent.OpenElement(20, "span");
                voidContent.AddAttribute(21, "class", "InvoiceVoidText");
                voidContent.AddContent(22, Loc.GetInvoicesInvoiceVoidHere(System.Array.Empty<object>()));
                voidContent.CloseElement();
            }));
            content.CloseComponent();
            content.AddContent(23, " ");
            content.AddContent(24, Loc.GetInvoicesInvoiceVoidEnding(System.Array.Empty<object>()));
            content.CloseElement();

            // Queried on every render, so the email button appears or disappears as the service's
            // state changes between renders.
            if (EmailService.HasEmailSet())
            {
                content.OpenElement(25, "div");
                content.AddAttribute(26, "class", "InvoiceEmailContainer");
                content.OpenComponent<SWhiteButton>(27);
                content.AddComponentParameter(28, "Shadow", false);
                content.AddComponentParameter(29, "FillMode", "flat");
                content.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEmailClicked));
                content.AddComponentParameter(31, "Class", "InvoiceEmailContainer");
                content.AddAttribute(32, "ChildContent", (RenderFragment)(emailContent =>
                {
                    emailContent.OpenElement(33, "span");
                    emailContent.AddAttribute(34, "class", "InvoiceEmailContainer");
                    emailContent.AddContent(35, Loc.GetInvoicesPrintSendInvoiceEmail(System.Array.Empty<object>()));
                    emailContent.CloseElement();
                }));
                content.CloseComponent();
                content.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(36, "\r\n\r\n\r\n");
        builder.OpenElement(37, "style");
        builder.AddMarkupContent(38, StyleBeforeButtonWidth);
        // AddContent writes the width as encoded text, unlike the markup halves around it.
        builder.AddContent(39, ButtonWidth);
        builder.AddMarkupContent(40, StyleAfterButtonWidth);
        builder.CloseElement();
    }

    Task OnOkClicked() => OnOkInvoice.InvokeAsync();

    async Task OnVoidClicked()
    {
        // Rechecks the same conditions as the Enabled parameter, because a second click can arrive
        // before the disabled state has been rendered.
        if (!VoidInvoiceEnabled || VoidClickInProgress)
        {
            return;
        }

        VoidClickInProgress = true;

        // Re-renders before awaiting the parent so the button shows as disabled while the void
        // runs.
        await InvokeAsync(StateHasChanged);

        try
        {
            await OnVoidInvoice.InvokeAsync();
        }
        finally
        {
            // Cleared in finally so the button re-enables even if the parent callback throws; the
            // exception still propagates to the caller after the re-render.
            VoidClickInProgress = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    Task OnEmailClicked() => OnEmailInvoice.InvokeAsync();
}
