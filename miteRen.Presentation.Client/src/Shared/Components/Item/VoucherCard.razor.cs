/*
 * Code-behind for a Blazor card that lists invoice items as a voucher, takes currency, decimal
 * count and collapsibility from its parent, and hands sell and use clicks back through callbacks.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs.Document.Invoice;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components.Item;

public partial class VoucherCard : ComponentBase
{
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    /// <summary>
    /// EditorRequired only raises a build-time warning, so the empty array keeps rendering working
    /// when no items are passed.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public IReadOnlyList<InvoiceItemDto> Items { get; set; } = Array.Empty<InvoiceItemDto>();

    [Parameter]
    public string Currency { get; set; } = string.Empty;

    [Parameter]
    public int AmountNumberOfDecimals { get; set; } = 2;

    [Parameter]
    public bool Collapsible { get; set; } = true;

    [Parameter]
    public EventCallback OnSellVoucherClicked { get; set; }

    [Parameter]
    public EventCallback OnUseVoucherClicked { get; set; }

    /// <summary>
    /// A null amount shows as zero; with 2 decimals under en-US, 1234.5 becomes "1,234.50".
    /// </summary>
    private string FormatAmount(decimal? value) =>
        (value ?? 0m).ToString($"n{AmountNumberOfDecimals}");

    /// <summary>
    /// Null, empty or whitespace-only text shows as "-".
    /// </summary>
    private static string ValueOrDash(string? value) =>
        string.IsNullOrWhiteSpace(value) ? "-" : value;
}
