/*
 * Portrait dialog content that takes the shared issued-invoice payment dialog state as a required
 * parameter.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register.PaymentMethod;

public partial class IssuedInvoiceSelectedPaymentDialogContentPortrait : ComponentBase
{
    [Parameter, EditorRequired]
    public IssuedInvoicePaymentDialogState State { get; set; } = null!;
}
