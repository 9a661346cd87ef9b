/*
 * Renders the message of an alert dialog about invoices that are unfiscalized, unsynchronized or
 * both. The two counts decide whether the dialog runs in one step or two, and the dialog state's
 * Step picks the message for the current step. The chosen localized text is inserted as raw markup
 * inside a centered flex column.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.UI.Services.Dialog.Model;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class InvoiceAlertDialogContent : ComponentBase
    {
        private const string Styles =
            "<style>\r\n" +
            "    .invoice-alert-dialog-message {\r\n" +
            "        display: flex;\r\n" +
            "        flex-direction: column;\r\n" +
            "        gap: 16px;\r\n" +
            "        text-align: center;\r\n" +
            "    }\r\n" +
            "\r\n" +
            "    .invoice-alert-dialog-message p {\r\n" +
            "        margin: 0;\r\n" +
            "    }\r\n" +
            "</style>";

        [Parameter]
        public SDialogUIState ViewModel { get; set; }

        [Parameter]
        public int UnfiscalizedCount { get; set; }

        [Parameter]
        public int UnsynchronizedCount { get; set; }

        /// <summary>
        /// There are two steps only when both counts are positive; for example, 3 unfiscalized and
        /// 2 unsynchronized give two steps, while 3 and 0 give one.
        /// </summary>
        private bool HasTwoSteps => UnfiscalizedCount > 0 && UnsynchronizedCount > 0;

        /// <summary>
        /// With two steps, step 0 shows the refiscalize message and any other step shows the
        /// resynchronize one. With one step, the refiscalize message shows whenever
        /// UnfiscalizedCount is positive, and both counts at zero fall through to resynchronize.
        /// ViewModel is read only in the two-step case.
        /// </summary>
        private bool ShowsUnfiscalizedInvoices => UnfiscalizedCount > 0 &&
            (!HasTwoSteps || ViewModel.Step == 0);

        /// <summary>
        /// Wrapped as MarkupString so HTML in the localized text renders as markup instead of
        /// escaped text.
        /// </summary>
        private MarkupString AlertMessage =>
            new MarkupString(ShowsUnfiscalizedInvoices
                ? Loc.GetDialogsRefiscalizeAlertMessage()
                : Loc.GetDialogsResynchronizeAlertMessage());

        [Inject]
        private ClientLocalizer Loc { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "invoice-alert-dialog-message");
            builder.OpenElement(2, "p");
            builder.AddContent(3, AlertMessage);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(4, "\r\n\r\n\r\n");
            builder.AddMarkupContent(5, Styles);
        }
    }
}
