/*
 * Renders a read-only detail view of one issued invoice as a list of cards: a header with its
 * numbers and a print-copy button, an optional customer card, the issue date and time, the items
 * and the payments. The invoice is read afresh on each access from the view model's state
 * parameters under the key "Invoice"; if it is absent at initialization, the component navigates
 * back to the issued invoices state. Printing asks for confirmation, then hands the invoice to the
 * view model's print container, whose completion and failure callbacks clear the printing flag. On
 * failure the view model's post-print handling is given DownloadPDF so the user can save a PDF
 * instead. Partial void and payment editing navigate to other register states and pass the same
 * invoice on.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Card;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Services;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared.Components.Item;
using miteRen.Presentation.Client.Shared.Components.PaymentMethod;
using miteRen.Presentation.Client.Shared.Components.Print;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class IssuedInvoicePortrait : ComponentBase
    {
        /// <summary>
        /// Emitted once by BuildRenderTree after the card list, whether or not an invoice exists;
        /// the header, customer and date markup below rely on these class names.
        /// </summary>
        private const string Styles = @"<style>
    .invoice-number-row {
        display: grid;
        grid-template-columns: 45px minmax(0, 1fr);
        align-items: center;
        font-weight: 500;
    }

    .invoice-icon {
        width: 13px;
        height: 15px;
        margin: 0 4px;
    }

    .invoice-data-row {
        display: flex;
        justify-content: space-between;
        gap: 16px;
        margin-left: 45px;
    }

    .invoice-data-value {
        margin-left: auto;
        text-align: right;
    }

    .invoice-header-content {
        flex-direction: column;
        display: flex;
        flex: auto;
        padding-right: 4px;
    }

    .legal-person-title-row {
        display: grid;
        grid-template-columns: 45px minmax(0, 1fr);
        align-items: center;
        font-weight: 500;
    }

    .card-icon {
        width: 24px;
        height: 24px;
        margin: 0 2px;
    }

    .legal-person-data {
        margin-left: 45px;
    }

    .legal-person-header-content {
        display: flex;
        flex: auto;
        flex-direction: column;
        padding-right: 4px;
    }

    .issue-date-time-value {
        font-weight: 500;
    }
</style>";

        /// <summary>
        /// Supplies navigation, state parameters, country, currency, decimal settings and the print
        /// container; every render and handler reads it, so an ancestor must cascade it.
        /// </summary>
        [CascadingParameter]
        public RegisterInvoiceViewModel ViewModel { get; set; } = default!;

        [Inject]
        private IFileManagerService FileManagerService { get; set; } = default!;

        [Inject]
        private FlexibleDialogService DialogService { get; set; } = default!;

        [Inject]
        private ClientLocalizer Loc { get; set; } = default!;

        /// <summary>
        /// Set when the print flow begins and cleared on cancel, on print finish or on print
        /// failure; while set, RenderInvoiceFooter disables the print button.
        /// </summary>
        private bool IsPrinting { get; set; }

        /// <summary>
        /// May be null; printing then does nothing and PDF generation falls back to an empty byte
        /// array.
        /// </summary>
        private PrintContainer? PrintCont => ViewModel.PrintContainer;

        /// <summary>
        /// Returns null when the parameter dictionary is null, when it lacks the "Invoice" key, or
        /// when the stored value is not an InvoiceDto. A null dictionary makes the null-conditional
        /// call yield null, which also fails the != true test.
        /// </summary>
        private InvoiceDto? Invoice
        {
            get
            {
                object? invoice = null;
                if (ViewModel.InvoiceStateParameters?.TryGetValue("Invoice", out invoice) != true)
                    return null;

                return invoice as InvoiceDto;
            }
        }

        /// <summary>
        /// Renders the cards only when an invoice is present; otherwise only the styles are output,
        /// which covers the moment before OnInitializedAsync redirects away.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            InvoiceDto? invoice = Invoice;
            if (invoice != null)
            {
                builder.OpenComponent<SCardList>(0);
                // The lambda captures the local invoice, so every nested fragment renders the
                // instance read at the start of this render.
                builder.AddAttribute(1, "ChildContent", (RenderFragment)(cards => RenderCards(cards, invoice)));
                builder.CloseComponent();
            }

            builder.AddMarkupContent(2, Styles);
        }

        private void RenderCards(RenderTreeBuilder builder, InvoiceDto invoice)
        {
            builder.OpenComponent<SMultiContentCard>(0);
            builder.AddAttribute(1, "HeaderContent", (RenderFragment)(header => RenderInvoiceHeader(header, invoice)));
            builder.AddAttribute(2, "FooterContent", (RenderFragment)(footer => RenderInvoiceFooter(footer, invoice)));
            builder.CloseComponent();

            // The customer card appears only when CustomerName has non-whitespace text; the other
            // cards always render.
            if (!string.IsNullOrWhiteSpace(invoice.CustomerName))
            {
                builder.OpenComponent<SMultiContentCard>(3);
                builder.AddComponentParameter(4, "HeaderContentBorder", false);
                builder.AddAttribute(5, "HeaderContent", (RenderFragment)(header => RenderCustomer(header, invoice)));
                builder.CloseComponent();
            }

            builder.OpenComponent<SCard>(6);
            builder.AddComponentParameter(7, "Content2Class", "content2-left issue-date-time-value");
            builder.AddComponentParameter(8, "Content1Width", "24px");
            builder.AddAttribute(9, "Content1", (RenderFragment)(icon =>
                icon.AddMarkupContent(0, "<img class=\"invoice-icon\" src=\"_content/miteRen.Common.UI/ico/raldarex-img-calendar.svg\" alt>")));
            builder.AddAttribute(10, "Content2", (RenderFragment)(date =>
            {
                // A missing IssueDateTime falls back to the default DateTime (year 1, midnight),
                // formatted in the current culture.
                date.AddContent(0, invoice.IssueDateTime.GetValueOrDefault().ToShortDateString());
                date.AddContent(1, " ");
                date.AddContent(2, invoice.IssueDateTime.GetValueOrDefault().ToLongTimeString());
            }));
            builder.CloseComponent();

            builder.OpenComponent<ItemsCard>(11);
            builder.AddComponentParameter(12, "Items", invoice.Items);
            builder.AddComponentParameter(13, "Currency", ViewModel.Currency);
            builder.AddComponentParameter(14, "AmountNumberOfDecimals", ViewModel.SummaryNumberOfDecimals);
            // Falls back to 2 decimals when the common parameters are not loaded; the discount
            // decimals below use the same fallback.
            builder.AddComponentParameter(15, "QuantityNumberOfDecimals", ViewModel.ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2);
            builder.AddComponentParameter(16, "DiscountNumberOfDecimals", ViewModel.ParameterLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2);
            builder.AddComponentParameter(17, "ReadOnly", true);
            // Any void status other than NotVoided, whether partial or full, marks the items as voided.
            builder.AddComponentParameter(18, "IsVoided", invoice.VoidStatus != InvoiceVoidStatus.NotVoided);
            // The items card is read-only, so its partial-void action is the route to changing
            // items; it navigates away instead of editing in place.
            builder.AddComponentParameter(19, "OnPartialVoidClicked", EventCallback.Factory.Create(this, OnPartialVoidClicked));
            builder.CloseComponent();

            builder.OpenComponent<PaymentMethodsCard>(20);
            builder.AddComponentParameter(21, "Payments", invoice.Payments);
            builder.AddComponentParameter(22, "OnEditPaymentMethodsClicked", EventCallback.Factory.Create(this, OnEditPaymentsClicked));
            builder.AddComponentParameter(23, "DiscountPercent", invoice.DiscountPercent);
            builder.AddComponentParameter(24, "TotalPayment", invoice.TotalPayment);
            builder.AddComponentParameter(25, "Currency", ViewModel.Currency);
            builder.AddComponentParameter(26, "AmountNumberOfDecimals", ViewModel.SummaryNumberOfDecimals);
            builder.AddComponentParameter(27, "DiscountNumberOfDecimals", ViewModel.ParameterLoader.CommonParameters?.NumberOfDiscountDecimals ?? 2);
            builder.CloseComponent();
        }

        /// <summary>
        /// The display number comes from GetFURSNumber for the view model's country. The internal
        /// number is shown as InternalInvoiceNumber, a dot, then Year, so values 15 and 3 render as
        /// "15.3".
        /// </summary>
        private void RenderInvoiceHeader(RenderTreeBuilder builder, InvoiceDto invoice)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "invoice-header-content");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "invoice-number-row");
            builder.AddMarkupContent(4, "<img class=\"invoice-icon\" src=\"_content/miteRen.Common.UI/ico/invoice.svg\" alt>");
            builder.OpenElement(5, "span");
            builder.AddContent(6, Loc.GetInvoicesInvoiceDisplayNumber());
            builder.AddContent(7, " ");
            builder.AddContent(8, invoice.GetFURSNumber(ViewModel.Country));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "invoice-data-row");
            builder.OpenElement(11, "span");
            builder.AddContent(12, Loc.GetInvoicesInvoiceNumber());
            builder.CloseElement();
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "invoice-data-value");
            builder.AddContent(15, invoice.InternalInvoiceNumber);
            builder.AddContent(16, ".");
            builder.AddContent(17, invoice.Year);
            builder.CloseElement();
            builder.CloseElement();

            // The referenced-invoice row appears only when RefInvoiceNumber is non-empty, but the
            // shown text comes from GetReferenceNumber rather than the raw field.
            if (!string.IsNullOrEmpty(invoice.RefInvoiceNumber))
            {
                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "invoice-data-row");
                builder.OpenElement(20, "span");
                builder.AddContent(21, Loc.GetInvoicesInvoiceReferencedInvoice());
                builder.CloseElement();
                builder.OpenElement(22, "span");
                builder.AddAttribute(23, "class", "invoice-data-value");
                builder.AddContent(24, invoice.GetReferenceNumber(ViewModel.Country));
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        private void RenderInvoiceFooter(RenderTreeBuilder builder, InvoiceDto invoice)
        {
            builder.OpenComponent<SCardButton>(0);
            builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPrintClicked));
            // Enabled only when the invoice is not voided at all, so partially voided invoices are
            // excluded too, and only when no print is running.
            builder.AddComponentParameter(2, "Enabled", invoice.VoidStatus == InvoiceVoidStatus.NotVoided && !IsPrinting);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(content => content.AddContent(0, Loc.GetInvoicesPrintCopyInvoiceShort())));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds a header row with the customer label, then one line each for name, street, post
        /// and identification number, all under the legal-person classes.
        /// </summary>
        private void RenderCustomer(RenderTreeBuilder builder, InvoiceDto invoice)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "legal-person-header-content");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "legal-person-title-row");
            builder.AddMarkupContent(4, "<img class=\"card-icon\" src=\"_content/miteRen.Common.UI/ico/users.svg\" alt>");
            builder.OpenElement(5, "span");
            builder.AddContent(6, Loc.GetLegalPersonsCustomer());
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "legal-person-data");
            builder.AddContent(9, invoice.CustomerName);
            builder.CloseElement();

            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "legal-person-data");
            // Joins address and street number with a space, then trims, so a missing part leaves
            // no stray space: "Road" and "" give "Road".
            builder.AddContent(12, $"{invoice.CustomerAddress} {invoice.CustomerStreetNumber}".Trim());
            builder.CloseElement();

            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "legal-person-data");
            builder.AddContent(15, invoice.CustomerPost);
            builder.CloseElement();

            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "legal-person-data");
            builder.AddContent(18, invoice.CustomerIdentificationNumber);
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Redirects when no invoice was passed, for example when this state is entered without
        /// parameters; the true argument and the null parameters are passed exactly as the list's
        /// navigation passes its own.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            if (Invoice == null)
                await ViewModel.GoToState(RegisterPortraitState.IssuedInvoices, true, null);
        }

        /// <summary>
        /// Checks Invoice again because the state parameters may have changed since the render that
        /// showed the button.
        /// </summary>
        private async Task OnPrintClicked()
        {
            if (Invoice == null)
                return;

            // Set before the dialog, so once the handler yields at the await, the automatic
            // re-render disables the button while the question is open.
            IsPrinting = true;
            bool? confirmed = await DialogService.ShowYesNoMessageBox(Loc.GetInvoicesPrintCopyInvoiceTitle(), Loc.GetInvoicesPrintQuestion());
            // A dismissed dialog (null) counts the same as No and re-enables printing.
            if (confirmed != true)
            {
                IsPrinting = false;
                return;
            }

            // The finish and failure callbacks clear IsPrinting after a print starts; with no
            // print container, nothing is printed.
            await (PrintCont?.Print(Invoice, OnPrintFinished, OnPrintFailed, "", "", false) ?? Task.CompletedTask);
        }

        /// <summary>
        /// Syncs the invoice list, clears the flag, then re-renders through InvokeAsync, because
        /// the print container may invoke this callback outside the renderer's context.
        /// </summary>
        private Task OnPrintFinished()
        {
            ViewModel.SyncInvoices();
            IsPrinting = false;
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Re-renders first so the print button is enabled again, then lets the view model handle
        /// the failed print with DownloadPDF as the fallback action.
        /// </summary>
        private async Task OnPrintFailed()
        {
            IsPrinting = false;
            await InvokeAsync(StateHasChanged);
            await ViewModel.HandleInvoicePostPrinting(false, Invoice, null, DownloadPDF);
        }

        /// <summary>
        /// Asks for confirmation with a custom confirm button text. On acceptance it saves a file
        /// named after the FURS number plus ".pdf", with the report bytes produced by the delegate
        /// handed to the file manager.
        /// </summary>
        private async Task DownloadPDF(InvoiceDto invoice)
        {
            if (invoice == null)
                return;

            bool? confirmed = await DialogService.ShowConfirmCancelMessageBox(
                Loc.GetExceptionPrintTitle(),
                new MarkupString(Loc.GetExceptionPrintDownloadFile()),
                (SDialogButton button) => button.Text = Loc.GetExceptionPrintDownloadFileButton());
            if (confirmed != true)
                return;

            await FileManagerService.SavePdfAsync($"{invoice.GetFURSNumber(ViewModel.Country)}.pdf",
                () => PrintCont?.GetReportBytes(invoice, "", "") ?? Task.FromResult(Array.Empty<byte>()));
        }

        /// <summary>
        /// Packs the current invoice under the same "Invoice" key from which this component reads
        /// its own invoice, then navigates to the partial-void state.
        /// </summary>
        private Task OnPartialVoidClicked()
        {
            if (Invoice == null)
                return Task.CompletedTask;

            var parameters = new Dictionary<string, object> { { "Invoice", Invoice } };
            return ViewModel.GoToState(RegisterPortraitState.PartialVoidInvoices, true, parameters);
        }

        /// <summary>
        /// Passes the invoice the same way to the state for editing payment methods.
        /// </summary>
        private Task OnEditPaymentsClicked()
        {
            if (Invoice == null)
                return Task.CompletedTask;

            var parameters = new Dictionary<string, object> { { "Invoice", Invoice } };
            return ViewModel.GoToState(RegisterPortraitState.EditInvoicePaymentMethods, true, parameters);
        }
    }
}
