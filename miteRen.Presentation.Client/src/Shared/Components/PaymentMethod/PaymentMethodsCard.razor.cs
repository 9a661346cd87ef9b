/*
 * Code-behind for a card that lists an invoice's payments with an optional discount percent and
 * total. It formats amounts and percentages with configurable decimal counts and labels each
 * payment by its method, while the edit action is a callback supplied by the parent.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.UI.Services.Localization;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Card;
using Telerik.FontIcons;
using GeneratedLocalization.miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.PaymentMethod;

public partial class PaymentMethodsCard : ComponentBase
{
    [Parameter, EditorRequired] public IReadOnlyList<InvoicePaymentDto> Payments { get; set; } = [];
    [Parameter] public decimal? DiscountPercent { get; set; }
    [Parameter] public decimal? TotalPayment { get; set; }
    [Parameter] public string Currency { get; set; } = string.Empty;
    [Parameter] public int AmountNumberOfDecimals { get; set; } = 2;
    [Parameter] public int DiscountNumberOfDecimals { get; set; } = 2;
    [Parameter] public bool Collapsible { get; set; } = true;
    [Parameter] public EventCallback OnEditPaymentMethodsClicked { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }

    /// <summary>
    /// Null prints as zero. With two decimals and an empty Currency, 1234.5 gives "1,234.50 " under
    /// en-US, and TrimEnd drops the trailing space; the separators follow the current culture.
    /// </summary>
    private string FormatAmount(decimal? value) => $"{value.GetValueOrDefault().ToString($"n{AmountNumberOfDecimals}")} {Currency}".TrimEnd();
    /// <summary>
    /// Unlike amounts, the percent sign is always appended, so null shows as "0.00 %" with two
    /// decimals.
    /// </summary>
    private string FormatPercent(decimal? value) => $"{value.GetValueOrDefault().ToString($"n{DiscountNumberOfDecimals}")} %";

    /// <summary>
    /// Prefers the linked method object's name, then the plain PaymentMethod string, treating
    /// whitespace-only values as missing, and falls back to a dash.
    /// </summary>
    private static string GetPaymentMethodName(InvoicePaymentDto payment)
    {
        if (!string.IsNullOrWhiteSpace(payment.PaymentMethodObj?.Name))
        {
            return payment.PaymentMethodObj.Name;
        }

        if (!string.IsNullOrWhiteSpace(payment.PaymentMethod))
        {
            return payment.PaymentMethod;
        }

        return "-";
    }
}
