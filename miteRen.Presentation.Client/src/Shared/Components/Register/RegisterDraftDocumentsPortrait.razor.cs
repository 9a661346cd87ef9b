/*
 * Shows the register's saved draft invoices and delivery notes as searchable cards and lets the
 * user resume one, discard one or discard all. Drafts load once on initialization from the
 * cascaded draft services, leaving out whichever document each view model currently has open.
 * BusyDocumentId acts as a single lock: while it is set, continue, discard and discard-all return
 * early and CanDiscardAll is false. Changes to that lock or to the list go through
 * NotifyDiscardAllStateChanged, which rerenders and raises DiscardAllStateChanged so a parent can
 * update whatever depends on CanDiscardAll. Delivery note handling is skipped wherever
 * DeliveryNoteDraftService is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Enumerations;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components.Web;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class RegisterDraftDocumentsPortrait : ComponentBase
{
    [Inject]
    private FlexibleDialogService DialogService { get; set; } = null!;

    [Inject]
    private CommonLocalizer CommonLoc { get; set; } = null!;

    [Inject]
    private ClientLocalizer Loc { get; set; } = null!;

    [CascadingParameter]
    public RegisterInvoiceViewModel InvoiceViewModel { get; set; } = null!;

    [CascadingParameter]
    public RegisterDeliveryNoteViewModel DeliveryNoteViewModel { get; set; } = null!;

    [CascadingParameter]
    public IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem> InvoiceDraftService { get; set; } = null!;

    /// <summary>
    /// Optional; when null, no delivery note drafts are loaded, and delivery note cards can be
    /// neither resumed nor discarded.
    /// </summary>
    [CascadingParameter]
    public IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>? DeliveryNoteDraftService { get; set; }

    [Parameter]
    public EventCallback DiscardAllStateChanged { get; set; }

    /// <summary>
    /// Replaced as a whole by LoadDocuments, then changed in place as drafts are discarded.
    /// </summary>
    private List<DraftDocumentCard> Documents { get; set; } = new();
    private string SearchText { get; set; } = string.Empty;
    private bool IsLoading { get; set; } = true;
    public bool HasDraftDocuments => !IsLoading && Documents.Count > 0;
    public bool CanDiscardAll => !IsLoading && !IsBusy && Documents.Count > 0;

    /// <summary>
    /// Holds the Key of the card being processed, or "discard-all" during a bulk discard; null
    /// means idle.
    /// </summary>
    private string? BusyDocumentId { get; set; }
    private bool IsBusy => BusyDocumentId != null;

    /// <summary>
    /// Evaluated on every read, so it always reflects the current SearchText and list without a
    /// cached copy.
    /// </summary>
    private IEnumerable<DraftDocumentCard> FilteredDocuments
    {
        get
        {
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                return Documents;
            }

            return Documents.Where(MatchesSearch);
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await LoadDocuments();
    }

    private async Task LoadDocuments()
    {
        IsLoading = true;
        try
        {
            // Both fetches start before the await so they run concurrently; without a delivery
            // note service an already completed empty list keeps Task.WhenAll uniform.
            Task<List<RegisterInvoice>> invoiceTask = InvoiceDraftService.GetDraftDocuments();
            Task<List<RegisterDeliveryNote>> deliveryNoteTask = DeliveryNoteDraftService?.GetDraftDocuments()
                                    ?? Task.FromResult(new List<RegisterDeliveryNote>());
            await Task.WhenAll(invoiceTask, deliveryNoteTask);

            // The draft open in the editor is filtered out by exact ordinal Id match; an empty Id
            // excludes nothing.
            string activeInvoiceId = InvoiceViewModel.Document?.Id ?? string.Empty;
            string activeDeliveryNoteId = DeliveryNoteViewModel?.Document?.Id ?? string.Empty;

            var documents = new List<DraftDocumentCard>(invoiceTask.Result.Count + deliveryNoteTask.Result.Count);
            documents.AddRange(invoiceTask.Result
                .Where(document => string.IsNullOrEmpty(activeInvoiceId)
                                   || !document.Id.Equals(activeInvoiceId, StringComparison.Ordinal))
                .Select(document => new DraftDocumentCard(
                    document,
                    InvoiceDraftService.GetDraftDocumentItems(document).Cast<DocumentItemDto>().ToList())));

            // Needed because the lambda below calls DeliveryNoteDraftService directly.
            if (DeliveryNoteDraftService is not null)
            {
                documents.AddRange(deliveryNoteTask.Result
                    .Where(document => string.IsNullOrEmpty(activeDeliveryNoteId)
                                       || !document.Id.Equals(activeDeliveryNoteId, StringComparison.Ordinal))
                    .Select(document => new DraftDocumentCard(
                        document,
                        DeliveryNoteDraftService.GetDraftDocumentItems(document).Cast<DocumentItemDto>().ToList())));
            }

            // Assigned only after both lists are built, so if a fetch throws the previous list
            // stays, while finally still clears the loading flag and notifies.
            Documents = documents;
        }
        finally
        {
            IsLoading = false;
            await NotifyDiscardAllStateChanged();
        }
    }

    private Task OnSearchTextChanged(string? searchText)
    {
        // Trimmed, so "  milk " searches for "milk"; whitespace-only input becomes empty and
        // FilteredDocuments returns every card.
        SearchText = searchText?.Trim() ?? string.Empty;
        return InvokeAsync(StateHasChanged);
    }

    private bool MatchesSearch(DraftDocumentCard card)
    {
        string searchText = SearchText;
        // A card matches if the draft name, customer name, issue date in the current culture's
        // short "g" format, or any item name contains the text, ignoring case; "milk" matches a
        // card with an item "Milk 1L" even when its name and customer differ.
        return (card.Document.DraftName?.Contains(searchText, StringComparison.CurrentCultureIgnoreCase) == true)
               || (card.Document.CustomerName.Contains(searchText, StringComparison.CurrentCultureIgnoreCase))
               || (card.IssueDateTime?.ToString("g").Contains(searchText, StringComparison.CurrentCultureIgnoreCase) == true)
               || card.Items.Any(item => item.Name.Contains(searchText, StringComparison.CurrentCultureIgnoreCase));
    }

    private string GetDraftDiscardText(DraftDocumentCard card)
    {
        // The card's document type picks the service; a delivery note without a service gets empty
        // text.
        return card.Document is RegisterDeliveryNote
            ? DeliveryNoteDraftService?.DraftDiscardText ?? string.Empty
            : InvoiceDraftService.DraftDiscardText;
    }

    private string GetDraftDiscardQuestion(DraftDocumentCard card)
    {
        // The name is HTML-encoded because OnDiscardClicked renders the question as a
        // MarkupString, so a name like "<b>" shows as literal text.
        string documentName = WebUtility.HtmlEncode(card.Document.DraftName ?? string.Empty);
        return card.Document is RegisterDeliveryNote
            ? DeliveryNoteDraftService?.DraftDiscardQuestionText(documentName) ?? string.Empty
            : InvoiceDraftService.DraftDiscardQuestionText(documentName);
    }

    private async Task OnContinueClicked(DraftDocumentCard card)
    {
        if (IsBusy)
        {
            return;
        }

        // The lock is taken and announced before any await, so repeat clicks and discard-all are
        // refused while the draft loads.
        BusyDocumentId = card.Key;
        await NotifyDiscardAllStateChanged();
        bool continued = false;
        try
        {
            switch (card.Document)
            {
                case RegisterInvoice invoice:
                    // When the register is in the delivery note flow, that view model is first
                    // moved to its draft-documents state before the invoice draft is loaded.
                    if (RegisterStateViewModel.IsDeliveryNoteState && DeliveryNoteViewModel != null)
                    {
                        await DeliveryNoteViewModel.GoToState(RegisterPortraitState.DraftDocuments);
                    }

                    // Only the returned flag is used: true means the invoice view now holds the
                    // draft, so its number is refreshed and its state changed.
                    continued = await InvoiceDraftService.InitializeFromDraftDocument(invoice.Id, false, true, true, false);
                    if (continued)
                    {
                        await InvoiceViewModel.HeaderViewModel.RefreshDocumentNumber();
                        await InvoiceViewModel.GoToState(RegisterPortraitState.DraftDocuments);
                    }
                    break;
                // Handled only when both the delivery note view model and service exist; otherwise
                // no case matches and continued stays false.
                case RegisterDeliveryNote deliveryNote when DeliveryNoteViewModel != null && DeliveryNoteDraftService != null:
                    if (RegisterStateViewModel.IsInvoiceState)
                    {
                        await InvoiceViewModel.GoToState(RegisterInvoiceState.Portrait_Details_Delivery_Note);
                    }

                    continued = await DeliveryNoteDraftService.InitializeFromDraftDocument(deliveryNote.Id, false, true, false, false);
                    break;
            }
        }
        finally
        {
            BusyDocumentId = null;
            // After a successful continue the lock is cleared without a rerender or parent
            // notification; after failure, or when no case matched, both run so the cards become
            // usable again.
            if (!continued)
            {
                await NotifyDiscardAllStateChanged();
            }
        }
    }

    private async Task OnDiscardClicked(DraftDocumentCard card)
    {
        // Only documents with Draft status can be discarded; others are ignored without feedback.
        if (IsBusy || card.Document.DocumentStatus != DocumentStatus.Draft)
        {
            return;
        }

        // A dismissed dialog yields null, which GetValueOrDefault turns into false, so only an
        // explicit confirmation continues.
        bool? confirmed = await DialogService.ShowConfirmCancelMessageBox(
            CommonLoc.GetCommonTextConfirmation(),
            (MarkupString)GetDraftDiscardQuestion(card),
            button => button.ButtonType = SDialogButtonType.Cancel);
        if (!confirmed.GetValueOrDefault())
        {
            return;
        }

        // The lock is taken only after confirmation, so it is not held while the dialog is open.
        BusyDocumentId = card.Key;
        await NotifyDiscardAllStateChanged();
        try
        {
            bool discarded = await DiscardDocument(card);
            if (discarded)
            {
                // Removed by Key, which combines type and Id, so an invoice and a delivery note
                // sharing an Id stay distinct; the return still runs finally.
                Documents.RemoveAll(document => document.Key == card.Key);
                return;
            }

            await DialogService.ShowMessageBox(
                CommonLoc.GetCommonTextError(),
                Loc.GetDraftCannotDiscard());
        }
        finally
        {
            BusyDocumentId = null;
            await NotifyDiscardAllStateChanged();
        }
    }

    private Task<bool> DiscardDocument(DraftDocumentCard card)
    {
        // A delivery note without a service, or any other document type, yields false, which both
        // callers treat as a failed discard.
        return card.Document switch
        {
            RegisterInvoice invoice => InvoiceDraftService.DiscardDraftDocument(invoice.Id, false),
            RegisterDeliveryNote deliveryNote when DeliveryNoteDraftService != null => DeliveryNoteDraftService.DiscardDraftDocument(deliveryNote.Id, false),
            _ => Task.FromResult(false)
        };
    }

    /// <summary>
    /// Public so the owning component can start a bulk discard from its own control.
    /// </summary>
    public async Task DiscardAll()
    {
        if (IsBusy || Documents.Count == 0)
        {
            return;
        }

        bool? confirmed = await DialogService.ShowConfirmCancelMessageBox(
            Loc.GetInvoicesDiscardAllDialogTitle(),
            Loc.GetInvoicesDiscardAllDialogMessage(),
            button => button.ButtonType = SDialogButtonType.Cancel);
        if (!confirmed.GetValueOrDefault())
        {
            return;
        }

        // This sentinel never equals a card Key, since those start with "invoice:" or
        // "delivery-note:".
        BusyDocumentId = "discard-all";
        await NotifyDiscardAllStateChanged();
        bool discardFailed = false;
        try
        {
            // Iterates over a copy because Documents.Remove changes the list; drafts are discarded
            // one at a time, failures are only recorded, and a single error box follows. With
            // three cards where the second fails, the first and third are removed, the second
            // stays, and one error is shown.
            foreach (DraftDocumentCard card in Documents.ToList())
            {
                bool discarded = await DiscardDocument(card);
                if (discarded)
                {
                    Documents.Remove(card);
                }
                else
                {
                    discardFailed = true;
                }
            }

            if (discardFailed)
            {
                await DialogService.ShowMessageBox(
                    CommonLoc.GetCommonTextError(),
                    Loc.GetDraftCannotDiscard());
            }
        }
        finally
        {
            BusyDocumentId = null;
            await NotifyDiscardAllStateChanged();
        }
    }

    private async Task NotifyDiscardAllStateChanged()
    {
        // The component rerenders first, then the parent callback runs, so the parent reads the
        // already updated state.
        await InvokeAsync(StateHasChanged);
        await DiscardAllStateChanged.InvokeAsync();
    }

    private string FormatQuantity(decimal? value)
    {
        // Falls back to 2 decimals when common parameters are unavailable; a null value formats as
        // zero, and 1.5 with 3 decimals becomes "1.500".
        int decimals = InvoiceViewModel.ParameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2;
        return value.GetValueOrDefault().ToString($"n{decimals}");
    }

    private string FormatAmount(decimal? value)
    {
        // Uses the invoice view model's decimal count and currency for every card, delivery notes
        // included.
        return $"{value.GetValueOrDefault().ToString($"n{InvoiceViewModel.SummaryNumberOfDecimals}")} {InvoiceViewModel.Currency}";
    }

    /// <summary>
    /// Pairs a document header with its items as DocumentItemDto for display and searching.
    /// </summary>
    private sealed record DraftDocumentCard(DocumentHeadDto Document, List<DocumentItemDto> Items)
    {
        private const int MaxRowsWithLegalPerson = 3;
        private const int MaxRowsWithoutLegalPerson = 4;

        public string Key => (Document is RegisterDeliveryNote ? "delivery-note" : "invoice") + ":" + Document.Id;
        public DateTime? IssueDateTime => Document.IssueDateTime;
        public string IndicatorClass => Document is RegisterDeliveryNote
            ? "delivery-note-indicator"
            : "invoice-indicator";

        /// <summary>
        /// A card with a customer name allows 3 item rows, one without allows 4.
        /// </summary>
        private int MaxItemRows => string.IsNullOrWhiteSpace(Document.CustomerName)
            ? MaxRowsWithoutLegalPerson
            : MaxRowsWithLegalPerson;

        public bool HasHiddenItems => Items.Count > MaxItemRows;
        /// <summary>
        /// On overflow one row fewer than the maximum is shown: with a customer and 5 items the
        /// maximum is 3, so 2 items appear; with exactly 3 items all 3 appear.
        /// </summary>
        public IEnumerable<DocumentItemDto> VisibleItems => HasHiddenItems ? Items.Take(MaxItemRows - 1) : Items;
        /// <summary>
        /// Null quantities and values count as zero in both totals.
        /// </summary>
        public decimal TotalItems => Items.Sum(item => item.Quantity ?? 0);
        public decimal Total => Items.Sum(item => item.Value ?? 0);
    }
}
