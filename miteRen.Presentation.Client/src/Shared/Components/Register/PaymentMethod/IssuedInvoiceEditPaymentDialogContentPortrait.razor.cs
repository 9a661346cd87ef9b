/*
 * Renders the amount field of a payment dialog and turns the entered amount into a payment record
 * for the dialog. When State holds an item being edited, a labeled numeric box is shown,
 * pre-filled from State; otherwise an unlabeled box with a placeholder is shown. Each edit updates
 * the local Amount and the shared State and clears the validation flag. IsValid flags a missing or
 * zero amount and re-renders, while GetComponentData returns null if nothing was entered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Common.Utils;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;

public class IssuedInvoiceEditPaymentDialogContentPortrait : ComponentBase, IComponentDataProvider, IComponentDataValidator
{
    /// <summary>
    /// Appended as raw markup after the wrapper div so the CSS classes used below take effect.
    /// </summary>
    private const string Styles =
        "<style>\r\n" +
        "    .issued-invoice-payment-dialog-amount {\r\n" +
        "        width: 100%;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .issued-invoice-payment-dialog-labeled-input {\r\n" +
        "        width: 100%;\r\n" +
        "        margin: 0;\r\n" +
        "    }\r\n" +
        "\r\n" +
        "    .issued-invoice-payment-dialog-validation {\r\n" +
        "        margin-top: 8px;\r\n" +
        "        color: #D82C25;\r\n" +
        "        font-weight: 500;\r\n" +
        "    }\r\n" +
        "</style>";

    [Inject]
    private global::GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = default!;

    [Parameter]
    [EditorRequired]
    public IssuedInvoicePaymentDialogState State { get; set; } = default!;

    /// <summary>
    /// Stays null until the user types or, when editing, until OnInitialized copies State.Amount.
    /// </summary>
    private decimal? Amount { get; set; }

    /// <summary>
    /// Set only by IsValid and cleared on any edit, so the message shows until the next change.
    /// </summary>
    private bool AmountInvalid { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "issued-invoice-payment-dialog-amount");

        // The two branches use different sequence numbers, so the renderer treats the two boxes as
        // different components.
        if (State.ItemToEdit != null)
        {
            builder.OpenComponent<SLabelNumericTextBox<decimal?>>(2);
            builder.AddComponentParameter(3, "Label", Loc.GetInvoicesAmountEntry());
            builder.AddComponentParameter(4, "Value", Amount);
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnAmountChanged));
            builder.AddComponentParameter(6, "Decimals", State.NumberOfDecimals);
            builder.AddComponentParameter(7, "Arrows", false);
            // With NumberOfDecimals 2 this is "n2", so 1234.5 is shown as 1,234.50 in an
            // invariant-style culture.
            builder.AddComponentParameter(8, "Format", $"n{State.NumberOfDecimals}");
            builder.AddComponentParameter(9, "Class", "issued-invoice-payment-dialog-labeled-input");
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<SNumericTextBox<decimal?>>(10);
            builder.AddComponentParameter(11, "Value", Amount);
            builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, OnAmountChanged));
            builder.AddComponentParameter(13, "Width", "100%");
            builder.AddComponentParameter(14, "Decimals", State.NumberOfDecimals);
            builder.AddComponentParameter(15, "Arrows", false);
            builder.AddComponentParameter(16, "Format", $"n{State.NumberOfDecimals}");
            builder.AddComponentParameter(17, "Placeholder", Loc.GetInvoicesAmountEntry());
            builder.CloseComponent();
        }

        if (AmountInvalid)
        {
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "issued-invoice-payment-dialog-validation");
            builder.AddContent(20, Loc.GetInvoicesValue0());
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(22, Styles);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Only an edit is pre-filled; a new payment starts with an empty box.
        if (State.ItemToEdit != null)
        {
            Amount = State.Amount;
        }
    }

    private void OnAmountChanged(decimal? value)
    {
        Amount = value;
        AmountInvalid = false;
        // Clearing the box stores 0 in State while Amount stays null, so IsValid still rejects it.
        State.SetAmount(value ?? 0);
    }

    public Task<object?> GetComponentData()
    {
        if (!Amount.HasValue)
        {
            return Task.FromResult<object?>(null);
        }

        State.SetAmount(Amount.Value);

        // A new payment gets a fresh id and an empty invoice id, while an edit keeps both from the
        // item.
        var result = new RegisterInvoicePayment
        {
            Id = State.ItemToEdit?.Id ?? GuidHelper.GetUUID(),
            InvoiceId = State.ItemToEdit?.InvoiceId ?? string.Empty,
            Amount = Amount.Value,
            PaymentMethod = State.PaymentMethod.Id,
            PaymentMethodObj = State.PaymentMethod
        };

        return Task.FromResult<object?>(result);
    }

    public async Task<bool> IsValid()
    {
        // For example, null and 0 are invalid, while -5 passes.
        AmountInvalid = !Amount.HasValue || Amount.Value == decimal.Zero;

        if (!AmountInvalid)
        {
            State.SetAmount(Amount.Value);
        }

        // InvokeAsync schedules the re-render on the component's dispatcher, so the message shows
        // or hides right away.
        await InvokeAsync(StateHasChanged);
        return !AmountInvalid;
    }
}
