/*
 * Shows a read-only list of register invoices as stacked label/value rows, followed by a cash
 * total. BuildRenderTree walks the Invoices parameter once. For each invoice it renders a heading
 * with the FURS number and amount, then rows for number, date, cash and cards, formatting numbers
 * and amounts through two static helpers. Nothing is held between renders beyond the parameter,
 * and the embedded stylesheet is written on every render, even when the list is empty.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs;
using miteRen.Infrastructure.Client;

namespace miteRen.Presentation.Client.Shared.Components.Register.Finish;

public class RegisterClosureReviewPortrait : ComponentBase
{
    private const string Styles =
        "<style>\r\n    .register-closure-review-portrait {\r\n        display: flex;\r\n        flex-direction: column;\r\n        gap: 16px;\r\n        width: 100%;\r\n    }\r\n\r\n    .register-closure-review-list {\r\n        display: flex;\r\n        flex-direction: column;\r\n    }\r\n\r\n    .register-closure-review-item {\r\n        display: flex;\r\n        flex-direction: column;\r\n        gap: 2px;\r\n        padding: 12px 0;\r\n        border-bottom: 3px solid #e6e6e6;\r\n    }\r\n\r\n    .register-closure-review-item:first-child {\r\n        padding-top: 0;\r\n    }\r\n\r\n    .register-closure-review-heading,\r\n    .register-closure-review-row,\r\n    .register-closure-review-total {\r\n        display: flex;\r\n        align-items: flex-start;\r\n        justify-content: space-between;\r\n        gap: 16px;\r\n    }\r\n\r\n    .register-closure-review-heading,\r\n    .register-closure-review-total {\r\n        color: #023444;\r\n        font-size: 16px;\r\n        font-weight: 500;\r\n    }\r\n\r\n    .register-closure-review-row {\r\n        color: #4f4f4f;\r\n        font-size: 14px;\r\n    }\r\n\r\n    .register-closure-review-row > span:first-child {\r\n        color: #757575;\r\n    }\r\n\r\n    .register-closure-review-heading > span:last-child,\r\n    .register-closure-review-row > span:last-child,\r\n    .register-closure-review-total > span:last-child {\r\n        min-width: 0;\r\n        overflow-wrap: anywhere;\r\n        text-align: right;\r\n    }\r\n</style>";

    /// <summary>
    /// Marked EditorRequired so the parent is prompted to supply it. With the empty default, an
    /// unset parameter renders only the stylesheet.
    /// </summary>
    [Parameter]
    [EditorRequired]
    public IReadOnlyList<RegisterInvoiceDto> Invoices { get; set; } = [];

    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

    /// <summary>
    /// Appends the year after a slash when one is present, so Number "15" with Year 25 gives
    /// "15/25". With no year, the bare Number is returned.
    /// </summary>
    private static string FormatInvoiceNumber(RegisterInvoiceDto invoice)
    {
        if (!invoice.Year.HasValue)
        {
            return invoice.Number;
        }

        return $"{invoice.Number}/{invoice.Year}";
    }

    private static string FormatAmount(decimal? amount)
    {
        // A missing amount is shown as zero. The n2 format follows the current culture, so 1234.5
        // becomes "1,234.50 €" under en-US, while cultures that use a decimal comma show a comma.
        // The euro sign is always appended after a space.
        return $"{amount ?? 0:n2} €";
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // With no invoices, neither the list wrapper nor the total is rendered, and only the
        // stylesheet below is emitted.
        if (Invoices.Count > 0)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "register-closure-review-portrait");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "register-closure-review-list");

            // Every iteration reuses sequence numbers 4 to 44, which is how Blazor expects loop
            // content to be written. Identity across renders comes from the key instead.
            foreach (var invoice in Invoices)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "register-closure-review-item");
                // Keying by Id lets the diff match items by invoice rather than by position when
                // the list is reordered or shortened. Ids must be unique within the list, since
                // Blazor rejects duplicate sibling keys.
                builder.SetKey(invoice.Id);

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "register-closure-review-heading");
                builder.OpenElement(8, "span");
                builder.AddContent(9, invoice.FURSNumber);
                builder.CloseElement();
                builder.AddMarkupContent(10, "\r\n                        ");
                builder.OpenElement(11, "span");
                builder.AddContent(12, FormatAmount(invoice.Amount));
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(13, "\r\n\r\n                    ");

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "register-closure-review-row");
                builder.OpenElement(16, "span");
                builder.AddContent(17, Loc.GetRegisterFinishGridFieldsNumber());
                builder.CloseElement();
                builder.AddMarkupContent(18, "\r\n                        ");
                builder.OpenElement(19, "span");
                builder.AddContent(20, FormatInvoiceNumber(invoice));
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(21, "\r\n                    ");

                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "register-closure-review-row");
                builder.OpenElement(24, "span");
                builder.AddContent(25, Loc.GetRegisterFinishGridFieldsDate());
                builder.CloseElement();
                builder.AddMarkupContent(26, "\r\n                        ");
                builder.OpenElement(27, "span");
                // An invoice without a date yields null here, which leaves the value span empty.
                // The short date pattern follows the current culture.
                builder.AddContent(28, invoice.Date?.ToShortDateString());
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(29, "\r\n                    ");

                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "register-closure-review-row");
                builder.OpenElement(32, "span");
                builder.AddContent(33, Loc.GetRegisterFinishGridFieldsCash());
                builder.CloseElement();
                builder.AddMarkupContent(34, "\r\n                        ");
                builder.OpenElement(35, "span");
                builder.AddContent(36, FormatAmount(invoice.Cash));
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(37, "\r\n                    ");

                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "register-closure-review-row");
                builder.OpenElement(40, "span");
                builder.AddContent(41, Loc.GetRegisterFinishGridFieldsCards());
                builder.CloseElement();
                builder.AddMarkupContent(42, "\r\n                        ");
                builder.OpenElement(43, "span");
                builder.AddContent(44, FormatAmount(invoice.Cards));
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }

            builder.CloseElement();

            builder.AddMarkupContent(45, "\r\n\r\n        ");

            builder.OpenElement(46, "div");
            builder.AddAttribute(47, "class", "register-closure-review-total");
            builder.OpenElement(48, "span");
            builder.AddContent(49, Loc.GetRegisterFinishToBook());
            builder.CloseElement();
            builder.AddMarkupContent(50, "\r\n            ");
            builder.OpenElement(51, "span");
            // The figure under the to-book label adds up only the Cash values, not Cards.
            // Enumerable.Sum over decimal? skips null entries, so invoices without cash add
            // nothing, and FormatAmount never receives null from it.
            builder.AddContent(52, FormatAmount(Invoices.Sum(invoice => invoice.Cash)));
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        // This is written outside the if, so the styles are present whether or not any invoices
        // are shown.
        builder.AddMarkupContent(53, Styles);
    }
}
