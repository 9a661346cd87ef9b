/*
 * Dialog content that asks for a supervisor PIN and closes its dialog only when that PIN belongs
 * to a supervisor. Input comes from a numeric keypad for touch input outside the portrait layout,
 * and from a password text box otherwise; both paths copy the entered text into Pin and call
 * Submit. Submit runs IsValid, which hashes the PIN into a cashier query sent through the
 * mediator. On failure IsValid clears the input, shows an error line and refocuses the text box.
 * On success the result goes to whichever dialog host was cascaded in, trying the dialog instance
 * before the flexible dialog context.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MediatR;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.UI.Shared.Components.Dialog;
using miteRen.Common.UI.Shared.Components.KeyPad;
using miteRen.Common.UI.Shared.Model;
using miteRen.Core.Application.Client.Features.Cashier.Queries;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class SupervisorAuthorizationDialogContent : ComponentBase, IComponentDataValidator
{
    /// <summary>
    /// Added after the content in both input modes.
    /// </summary>
    private const string DialogStyles =
        "<style>\r\n" +
        "    .supervisor-authorization-keypad {\r\n" +
        "        display: flex;\r\n" +
        "        justify-content: center;\r\n" +
        "        width: 100%;\r\n" +
        "    }\r\n\r\n" +
        "    .supervisor-authorization-error {\r\n" +
        "        margin-top: 8px;\r\n" +
        "        color: #d82c25;\r\n" +
        "        font-weight: 500;\r\n" +
        "    }\r\n" +
        "</style>";

    [Parameter] public PosInputMode InputMode { get; set; }

    [CascadingParameter] private SDialogInstance DialogInstance { get; set; }
    [CascadingParameter] private FlexibleDialogContext FlexibleDialogContext { get; set; }
    [Inject] private LayoutService LayoutService { get; set; }
    [Inject] private IMediator Mediator { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Each reference is captured only in its own input mode, so the code below treats either one
    /// as possibly null.
    /// </summary>
    private NumericKeyPad KeyPad { get; set; }
    private STextBox PinTextBox { get; set; }
    private string Pin { get; set; }
    private bool AuthorizationFailed { get; set; }

    /// <summary>
    /// For example, touch input in the portrait layout still falls back to the text box.
    /// </summary>
    private bool UseKeypad => InputMode == PosInputMode.Touch
        && LayoutService.Mode != ScreenMode.Portrait;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (UseKeypad)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "supervisor-authorization-keypad");
            builder.OpenComponent<NumericKeyPad>(2);
            builder.AddComponentParameter(3, "AllowNegative", false);
            builder.AddComponentParameter(4, "NumberOfDecimals", 0);
            builder.AddComponentParameter(5, "PasswordMode", true);
            builder.AddComponentParameter(6, "KeyboardEnabled", true);
            builder.AddComponentParameter(7, "ValueCaption", Loc.GetInvoicesSupervisorPinPrompt());
            builder.AddComponentParameter(8, "OnValueConfirmed", EventCallback.Factory.Create<NumericKeyPadValue>(this, OnKeyPadConfirmed));
            builder.AddComponentReferenceCapture(9, component => KeyPad = (NumericKeyPad)component);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(10, "label");
            builder.AddAttribute(11, "for", "SupervisorPin");
            builder.AddAttribute(12, "class", "k-label k-form-label");
            builder.AddContent(13, Loc.GetInvoicesSupervisorPinPrompt());
            builder.CloseElement();
            builder.AddMarkupContent(14, "\r\n    ");
            builder.OpenComponent<STextBox>(15);
            builder.AddComponentParameter(16, "Id", "SupervisorPin");
            builder.AddComponentParameter(17, "PasswordMode", true);
            builder.AddComponentParameter(18, "OnEnterKeyDown", EventCallback.Factory.Create<object>(this, OnTextBoxEnter));
            // Focuses the box after its first render, so the supervisor can start typing at once.
            builder.AddComponentParameter(19, "AfterRenderAsync", new Func<bool, Task>(FocusTextBox));
            builder.AddComponentParameter(20, "Value", Pin);
            builder.AddComponentParameter(21, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Pin = value));
            builder.AddComponentReferenceCapture(22, component => PinTextBox = (STextBox)component);
            builder.CloseComponent();
        }

        if (AuthorizationFailed)
        {
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "supervisor-authorization-error");
            builder.AddContent(25, Loc.GetInvoicesSupervisorPinIncorrect());
            builder.CloseElement();
        }

        builder.AddMarkupContent(26, DialogStyles);
    }

    private Task OnKeyPadConfirmed(NumericKeyPadValue value)
    {
        Pin = value.ValueAsText;
        return Submit();
    }

    private Task OnTextBoxEnter(object sender)
    {
        // Only an STextBox sender overwrites Pin; any other sender leaves the value already bound
        // through ValueChanged.
        if (sender is STextBox textBox)
        {
            Pin = textBox.Value;
        }

        return Submit();
    }

    private async Task Submit()
    {
        // IsValid has already cleared the input and shown the error, so returning here leaves the
        // dialog open for another try.
        if (!await IsValid())
        {
            return;
        }

        var button = new SDialogButton
        {
            ButtonId = SDialogButtonId.OK,
            Submit = true
        };

        // The dialog instance takes priority, and the flexible context is used only when no
        // instance was cascaded; with neither present, a valid PIN closes nothing.
        if (DialogInstance is not null)
        {
            DialogInstance.Close(SDialogResult.Ok<object>(null, button));
        }
        else if (FlexibleDialogContext?.SetResult is not null)
        {
            await FlexibleDialogContext.SetResult(button);
        }
    }

    private Task FocusTextBox(bool firstRender)
    {
        // Returns a completed task on later renders, or when the text box reference is not yet
        // captured.
        return firstRender ? PinTextBox?.Focus() ?? Task.CompletedTask : Task.CompletedTask;
    }

    /// <summary>
    /// An empty or whitespace PIN counts as a failure without any query being sent.
    /// </summary>
    public async Task<bool> IsValid()
    {
        var authenticated = false;

        if (!string.IsNullOrWhiteSpace(Pin))
        {
            var query = new GetCashierQuery();
            // The PIN is hashed into the query before it is sent.
            query.SetPinComputeHash(Pin);
            var cashierResult = await Mediator.Send(query);
            // Both a successful result and the supervisor flag are required, so a null result or a
            // cashier who is not a supervisor fails.
            authenticated = cashierResult?.Succeeded == true && cashierResult.Data?.Supervisor == true;
        }

        AuthorizationFailed = !authenticated;

        if (!authenticated)
        {
            // Clears the PIN and re-renders before focusing, so the user sees an empty field
            // together with the error message.
            Pin = string.Empty;
            await (KeyPad?.SetValueAsync(null) ?? Task.CompletedTask);
            await InvokeAsync(StateHasChanged);
            await (PinTextBox?.Focus() ?? Task.CompletedTask);
        }

        return authenticated;
    }
}
