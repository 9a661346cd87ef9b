/*
 * Keeps a portrait totals view current by subscribing to the shared payment dialog state's Changed
 * event and re-rendering when it fires. The subscription moves only when a different state
 * instance arrives, and Dispose removes it. Amounts are shown with the state's decimal count and
 * currency.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;

public partial class IssuedInvoicePaymentTotalsDialogContentPortrait : ComponentBase, IDisposable
{
    [Parameter, EditorRequired]
    public IssuedInvoicePaymentDialogState State { get; set; } = null!;

    private IssuedInvoicePaymentDialogState? SubscribedState { get; set; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // The same instance is already subscribed, so adding the handler again would make each
        // change trigger duplicate re-renders.
        if (ReferenceEquals(SubscribedState, State))
        {
            return;
        }

        if (SubscribedState is not null)
        {
            SubscribedState.Changed -= OnStateChanged;
        }

        SubscribedState = State;
        SubscribedState.Changed += OnStateChanged;
    }

    private string FormatAmount(decimal amount)
    {
        // With NumberOfDecimals 2 and Currency "EUR", 1234.5 gives "1,234.50 EUR" under a culture
        // that groups with commas; TrimEnd drops the trailing space when there is no currency
        // text.
        return $"{amount.ToString($"n{State.NumberOfDecimals}")} {State.Currency}".TrimEnd();
    }

    private void OnStateChanged()
    {
        // InvokeAsync moves the re-render onto the renderer's context, since Changed may fire from
        // elsewhere.
        _ = InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        if (SubscribedState is not null)
        {
            SubscribedState.Changed -= OnStateChanged;
        }

        GC.SuppressFinalize(this);
    }
}
