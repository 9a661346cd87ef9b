/*
 * Shows the summary after an invoice is finished: a localized heading with the invoice number,
 * then the total, the amount paid and the change returned. Each amount is formatted to two
 * decimals and followed by the currency. The paid amount is not a parameter; it is derived as
 * total plus returned change. When the cascaded invoice view model allows it, a print button asks
 * that model to print a copy of the last finished invoice. The button is disabled while the model
 * reports IsPrinting. Localized texts are inserted as raw markup.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class InvoiceFinished : ComponentBase
    {
        /// <summary>
        /// The TotalAmount top margin divides 5vh by a --zoom custom property taken from an
        /// enclosing scope.
        /// </summary>
        private const string Styles =
            "<style>\r\n" +
            "    .InvoiceFinished {\r\n" +
            "        text-align: center;\r\n" +
            "        font: normal normal 500 26px/36px Open Sans;\r\n" +
            "        letter-spacing: 0px;\r\n" +
            "        color: #121212;\r\n" +
            "        opacity: 1;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .TotalAmount {\r\n" +
            "        text-align: center;\r\n" +
            "        font: normal normal 600 26px/36px Open Sans;\r\n" +
            "        letter-spacing: 0px;\r\n" +
            "        color: #121212;\r\n" +
            "        opacity: 1;\r\n" +
            "        margin-top: calc(5vh / var(--zoom));\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .TotalPaid {\r\n" +
            "        text-align: center;\r\n" +
            "        font: normal normal 600 26px/36px Open Sans;\r\n" +
            "        letter-spacing: 0px;\r\n" +
            "        color: #121212;\r\n" +
            "        opacity: 1;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .ReturnAmount {\r\n" +
            "        text-align: center;\r\n" +
            "        font: normal normal 600 26px/36px Open Sans;\r\n" +
            "        letter-spacing: 0px;\r\n" +
            "        color: #121212;\r\n" +
            "        opacity: 1;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .InvoicePrintCopyContainer {\r\n" +
            "        display: flex;\r\n" +
            "        justify-content: center;\r\n" +
            "        margin-top: 24px;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .return-value {\r\n" +
            "        color: #005E96\r\n" +
            "    }\r\n" +
            "</style>";

        /// <summary>
        /// Cascaded from an ancestor and possibly null; without it the print button is not rendered
        /// and the click handler returns at once.
        /// </summary>
        [CascadingParameter]
        public RegisterInvoiceViewModel InvoiceModel { get; set; }

        [Parameter]
        public decimal ReturnAmount { get; set; }

        [Parameter]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Empty defaults keep the heading text and the amount concatenations working when the
        /// parent does not set these parameters.
        /// </summary>
        [Parameter]
        public string InvoiceNumber { get; set; } = string.Empty;

        [Parameter]
        public string Currency { get; set; } = string.Empty;

        /// <summary>
        /// Re-renders both before the print call and after it completes, so the button's Enabled
        /// state, derived from IsPrinting, is recomputed at each point. InvokeAsync runs
        /// StateHasChanged on the renderer's synchronization context.
        /// </summary>
        private async Task OnPrintCopyClicked()
        {
            // The button is only rendered with a model, but the handler does not rely on that and
            // checks again.
            if (InvoiceModel == null)
            {
                return;
            }

            await InvokeAsync(StateHasChanged);

            await InvoiceModel.PrintLastFinishedInvoiceCopy();

            await InvokeAsync(StateHasChanged);
        }

        [Inject]
        private ClientLocalizer Loc { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "InvoiceFinished");
            builder.AddContent(3, (MarkupString)Loc.GetInvoicesInvoiceFinished(InvoiceNumber));
            builder.CloseElement();
            builder.AddMarkupContent(4, "\r\n    <br>\r\n    ");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "TotalAmount");
            builder.AddContent(7, (MarkupString)Loc.GetInvoicesInvoiceTotalAmount());
            builder.AddContent(8, ": ");
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "return-value");
            // The "0.00" format uses the current culture's decimal separator; 12.5 becomes "12.50"
            // or "12,50".
            builder.AddContent(11, TotalAmount.ToString("0.00") + " " + Currency);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(12, "\r\n\r\n    ");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "TotalPaid");
            builder.AddContent(15, (MarkupString)Loc.GetInvoicesInvoiceTotalPaid());
            builder.AddContent(16, ": ");
            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "return-value");
            // Paid is total plus returned change; for example, a total of 17.30 and a return of
            // 2.70 display 20.00.
            builder.AddContent(19, (TotalAmount + ReturnAmount).ToString("0.00") + " " + Currency);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(20, "\r\n\r\n    ");

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "ReturnAmount");
            builder.AddContent(23, (MarkupString)Loc.GetInvoicesInvoiceReturn());
            builder.AddContent(24, " ");
            builder.OpenElement(25, "span");
            builder.AddAttribute(26, "class", "return-value");
            builder.AddContent(27, ReturnAmount.ToString("0.00") + " " + Currency);
            builder.CloseElement();
            builder.CloseElement();

            // The null-conditional together with "?? false" hides the print section when no model
            // is cascaded.
            if (InvoiceModel?.ShowPrintLastInvoiceCopy ?? false)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "InvoicePrintCopyContainer");
                builder.OpenComponent<SImageButton>(30);
                builder.AddComponentParameter(31, "RadioButton", false);
                builder.AddComponentParameter(32, "ImageUrl", "_content/miteRen.Common.UI/images/print.svg");
                builder.AddComponentParameter(33, "Text", Loc.GetInvoicesPrintCopyInvoiceShort());
                builder.AddComponentParameter(34, "OnButtonClicked",
                    EventCallback.Factory.Create<bool>(this, OnPrintCopyClicked));
                // InvoiceModel is non-null here because the enclosing condition required it.
                builder.AddComponentParameter(35, "Enabled", !InvoiceModel.IsPrinting);
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.AddMarkupContent(36, "\r\n\r\n\r\n");
            builder.AddMarkupContent(37, Styles);
        }
    }
}
