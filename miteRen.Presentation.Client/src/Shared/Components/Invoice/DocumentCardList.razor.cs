/*
 * Shows draft invoices and delivery notes as cards, building each card's title, button texts and
 * item totals from the two cascaded draft services. Cards are loaded through OnGetData when the
 * component starts and again whenever either service raises OnNewDocumentInitialized; the parent
 * can also change them through AddItem, AddItems, UpdateDocument, DeleteDocument and DiscardAll.
 * Loading and adding write one list into both Items and ItemsFiltered, which resets any search,
 * and leave out the document currently open in the register. Toolbar and card button clicks are
 * passed on to the parent's callbacks. Event subscriptions made at start are removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.UI.Shared.Model;
using miteRen.Common.UI.Shared.Model.CardList;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components.Invoice
{
    public partial class DocumentCardList : IDisposable
    {
        [Inject] private IMapper Mapper { get; set; }
        [Inject] private ClientLocalizer Loc { get; set; }
        [Parameter] public EventCallback<CardActionResponseModel<DocumentHeadDto>> HeaderActionClicked { get; set; }
        [Parameter] public EventCallback<CardActionResponseModel<DocumentHeadDto>> FooterActionClicked { get; set; }
        [Parameter] public EventCallback OnNewDocument { get; set; }
        [Parameter] public EventCallback OnDiscardAll { get; set; }
        [Parameter] public EventCallback<string> OnSearch { get; set; }
        [CascadingParameter] public IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem> InvoiceViewModel { get; set; }
        [CascadingParameter] public IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem> DeliveryNoteViewModel { get; set; }
        /// <summary>
        /// Appended after each item price in the card body.
        /// </summary>
        [Parameter] public string Currency { get; set; } = "€";
        /// <summary>
        /// Supplies the drafts to show; while null, ReloadData and the new-document handler leave
        /// the cards unchanged.
        /// </summary>
        [Parameter] public Func<Task<List<DocumentHeadDto>>> OnGetData { get; set; }
        /// <summary>
        /// Switches the body between the spinner and the cards; it is only set while ReloadData
        /// runs.
        /// </summary>
        private bool IsLoading { get; set; }

        /// <summary>
        /// Items holds every card and ItemsFiltered the result of the last search; the sizes and
        /// font are fixed here.
        /// </summary>
        private CardListModel<DocumentHeadDto> CardModel { get; set; } = new CardListModel<DocumentHeadDto>
        {
            CardHeight = "300px",
            CardWidth = "275px",
            ContentHeight = "270px",
            FontModel = new FontModel
            {
                Color = "#757575",
                FontSize = "14px",
                FontWeight = "500"
            },
        };

        protected Task OnNewDocumentClicked()
        {
            return OnNewDocument.InvokeAsync();
        }

        protected Task OnDiscardAllClicked()
        {
            return OnDiscardAll.InvokeAsync();
        }

        /// <summary>
        /// Both sides are upper-cased, so the match ignores case: searching "abc" matches the title
        /// "Draft ABC 1". A card also matches when its object is an InvoiceDto or DeliveryNoteDto
        /// with any item name containing the text. The text reaches OnSearch even when there are no
        /// cards to filter.
        /// </summary>
        protected Task OnSearchClicked(string searchText)
        {
            if (CardModel != null && CardModel.Items != null)
            {
                CardModel.ItemsFiltered =
                    CardModel.Items
                    .Where(f => f.HeaderTitle.ToUpper().Contains(searchText.ToUpper())
                        || (f.CardListItemObject is InvoiceDto v && v.Items.Any(c => c.Name.ToUpper().Contains(searchText.ToUpper())))
                        || (f.CardListItemObject is DeliveryNoteDto d && d.Items.Any(c => c.Name.ToUpper().Contains(searchText.ToUpper()))))
                    .ToList();
            }

            return OnSearch.InvokeAsync(searchText);
        }

        /// <summary>
        /// Subscribes only to the services that were cascaded. ReloadData is started without being
        /// awaited, so initialization finishes while data loads and IsLoading shows the spinner
        /// meanwhile.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // A new document (the header's New parks the current one) rebuilds the cards from the drafts.
            if (InvoiceViewModel != null) InvoiceViewModel.OnNewDocumentInitialized += NewDocumentInitialized;
            if (DeliveryNoteViewModel != null) DeliveryNoteViewModel.OnNewDocumentInitialized += NewDocumentInitialized;
            ReloadData();
        }

        /// <summary>
        /// Fetches the documents, turns each into a card, drops the active document and replaces
        /// both lists. The finally block clears IsLoading and re-renders even when OnGetData
        /// throws, so the spinner does not stay up, while the exception still reaches the caller.
        /// </summary>
        public async Task ReloadData()
        {
            if (OnGetData == null)
            {
                return;
            }

            IsLoading = true;
            try
            {
                var documents = await OnGetData.Invoke();

                var documentsCardList =
                    new List<CardListItem<DocumentHeadDto>>(documents.Count);

                documentsCardList.AddRange(documents.Select(CreateItem));

                // The document open in the register is being edited, so it gets no draft card.
                RemoveActiveDocument(documentsCardList);

                CardModel.Items = documentsCardList;
                CardModel.ItemsFiltered = documentsCardList;
            }
            finally
            {
                IsLoading = false;
                // InvokeAsync runs StateHasChanged on the renderer's context, which is needed
                // after the awaited fetch.
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Copies the current cards, or starts empty when Items is null, so the list in use is
        /// never changed in place. Adding the active document leaves the list as it was. Nothing is
        /// re-rendered here; UpdateDocument calls Refresh afterwards.
        /// </summary>
        public void AddItem(DocumentHeadDto item)
        {
            var list = CardModel.Items?.ToList() ?? new List<CardListItem<DocumentHeadDto>>();
            list.Add(CreateItem(item));

            RemoveActiveDocument(list);

            CardModel.Items = list;
            CardModel.ItemsFiltered = list;
        }

        /// <summary>
        /// Like AddItem for several documents. Ids are not checked, so a document that already has
        /// a card gets a second one.
        /// </summary>
        public void AddItems(List<DocumentHeadDto> items)
        {
            var list = CardModel.Items?.ToList() ?? new List<CardListItem<DocumentHeadDto>>();
            foreach (var item in items)
            {
                list.Add(CreateItem(item));
            }

            RemoveActiveDocument(list);

            CardModel.Items = list;
            CardModel.ItemsFiltered = list;
        }

        /// <summary>
        /// Matches with != on the card's object, not by Id as DeleteDocument does. Returns true
        /// whether or not a card was removed; when Items is null nothing changes.
        /// </summary>
        public bool RemoveItem(DocumentHeadDto item)
        {
            var list = CardModel.Items?.Where(f => f.CardListItemObject != item).ToList();
            if (list != null)
            {
                CardModel.Items = list;
                CardModel.ItemsFiltered = list;
            }

            return true;
        }

        /// <summary>
        /// A RegisterInvoice takes its title and button texts from the invoice service and a blue
        /// banner. Every other type takes the delivery note texts and the orange banner, but its
        /// title stays empty unless it is a RegisterDeliveryNote. The summary counts the mapped
        /// draft items and sums Value with null counted as 0: values 2.50, null and 3.00 give Count
        /// 3 and Total 5.50.
        /// </summary>
        private CardListItem<DocumentHeadDto> CreateItem(DocumentHeadDto item)
        {
            var docLabel = item is RegisterInvoice i
                           ? InvoiceViewModel.GetCardTitle(i)
                           : (item is RegisterDeliveryNote d ? DeliveryNoteViewModel.GetCardTitle(d) : string.Empty);

            var discardBtnText = item is RegisterInvoice
                ? InvoiceViewModel.DraftDiscardText
                : DeliveryNoteViewModel.DraftDiscardText;

            var continueBtnText = item is RegisterInvoice
                ? InvoiceViewModel.DraftContinueText
                : DeliveryNoteViewModel.DraftContinueText;

            var cardClass = item is RegisterInvoice ? "invoice-card" : "delivery-note-card";
            var cardBGColor = item is RegisterInvoice ? "#007CC5" : "#ED964E";

            var docItems = GetItems(item);

            return new CardListItem<DocumentHeadDto>
            {
                HeaderTitle = docLabel,
                CardClass = cardClass,
                CardBanner = cardBGColor,
                HeaderActions = new List<CardActionModel>
                {
                    new CardActionModel
                    {
                        Id = "discard",
                        Name = discardBtnText,
                        Icon = FontIcon.Ban
                    }
                },
                FooterActions = new List<CardActionModel>
                {
                    new CardActionModel
                    {
                        Id = "continue",
                        Name = continueBtnText,
                    }
                },
                Summary = new CardListSummary
                {
                    Count = docItems.Count,
                    Text = Loc.GetInvoicesTotal(),
                    Total = docItems.Sum(s => s.Value ?? 0),
                },
                CardListItemObject = item
            };
        }

        private Task OnHeaderActionClicked(CardActionResponseModel<DocumentHeadDto> response)
        {
            return HeaderActionClicked.InvokeAsync(response);
        }

        private Task OnFooterActionClicked(CardActionResponseModel<DocumentHeadDto> response)
        {
            return FooterActionClicked.InvokeAsync(response);
        }

        /// <summary>
        /// Adapts the void event signature to the async handler. The task is discarded, so the
        /// service raising the event does not wait for the rebuild, and errors from it are not seen
        /// there.
        /// </summary>
        private void NewDocumentInitialized(object? sender, EventArgs e) => _ = OnNewDocumentInitialized(sender!, e);

        /// <summary>
        /// Unsubscribes the same delegate that OnInitialized added; otherwise the services would
        /// keep calling into a disposed component.
        /// </summary>
        public void Dispose()
        {
            if (InvoiceViewModel != null) InvoiceViewModel.OnNewDocumentInitialized -= NewDocumentInitialized;
            if (DeliveryNoteViewModel != null) DeliveryNoteViewModel.OnNewDocumentInitialized -= NewDocumentInitialized;
        }

        /// <summary>
        /// Runs the same rebuild as ReloadData, but without the loading flag and without asking for
        /// a re-render. The active document is read at the time of the event, so the newly started
        /// document is the one left out. sender and e are not used.
        /// </summary>
        private async Task OnNewDocumentInitialized(object sender, EventArgs e)
        {
            if (OnGetData != null)
            {
                var research = await OnGetData.Invoke();

                var documentsCardList = new List<CardListItem<DocumentHeadDto>>();

                foreach (var researchItem in research)
                {
                    documentsCardList.Add(CreateItem(researchItem));
                }

                RemoveActiveDocument(documentsCardList);

                CardModel.Items = documentsCardList;
                CardModel.ItemsFiltered = documentsCardList;
            }
        }

        /// <summary>
        /// Asks the matching service for the draft's items and maps them to DocumentItemDto with
        /// AutoMapper. Any other document type gives an empty list, so its card shows Count 0 and
        /// Total 0.
        /// </summary>
        private List<DocumentItemDto> GetItems(DocumentHeadDto document)
        {
            var documentItems = new List<DocumentItemDto>();

            RegisterInvoice? i = document as RegisterInvoice;

            if (i is not null)
            {
                documentItems = Mapper.Map<List<RegisterInvoiceItem>, List<DocumentItemDto>>(InvoiceViewModel.GetDraftDocumentItems(i));
            }
            else
            {
                RegisterDeliveryNote? d = document as RegisterDeliveryNote;

                if (d is not null)
                {
                    documentItems = Mapper.Map<List<RegisterDeliveryNoteItem>, List<DocumentItemDto>>(DeliveryNoteViewModel.GetDraftDocumentItems(d));
                }
            }

            return documentItems;
        }


        /// <summary>
        /// Does its work on a thread-pool task and returns at once, so callers cannot await it. A
        /// card found by Id gets the new object, title and summary. Otherwise the document is
        /// appended through AddItem, which drops it if it is the active document. Refresh then
        /// re-renders from that thread.
        /// </summary>
        public void UpdateDocument(DocumentHeadDto document)
        {
            Task.Run(async () =>
            {
                var researchItem = CardModel?.Items?.FirstOrDefault(f => f.CardListItemObject != null && f.CardListItemObject.Id.Equals(document.Id));

                if (researchItem != null)
                {
                    researchItem.CardListItemObject = document;

                    if (document is RegisterInvoice i)
                    {
                        // The title, summary and total are recomputed. Buttons keep the values
                        // from when the card was created.
                        researchItem.HeaderTitle = InvoiceViewModel.GetCardTitle(i);
                    }
                    else if (document is RegisterDeliveryNote d)
                    {
                        researchItem.HeaderTitle = DeliveryNoteViewModel.GetCardTitle(d);
                    }

                    // The summary is rebuilt from the new document's draft items, the same way
                    // CreateItem builds it.
                    var docItems = GetItems(document);
                    researchItem.Summary = new CardListSummary
                    {
                        Count = docItems.Count,
                        Text = Loc.GetInvoicesTotal(),
                        Total = docItems.Sum(s => s.Value ?? 0),
                    };
                }
                else
                {
                    AddItem(document);
                }

                await Refresh();
            });
        }

        public bool CanDelete(DocumentHeadDto document)
        {
            return true;
        }

        /// <summary>
        /// Filters Items and ItemsFiltered separately, so the current search result is kept apart
        /// from the removed card. When no card has the Id, the lists stay as they were but a
        /// re-render still happens.
        /// </summary>
        public Task DeleteDocument(DocumentHeadDto document)
        {
            var documentToRemove = CardModel.Items?.FirstOrDefault(f => f.CardListItemObject != null && f.CardListItemObject.Id.Equals(document.Id));

            if (documentToRemove != null)
            {
                CardModel.Items = CardModel.Items?.Where(f => f.CardListItemObject == null || !f.CardListItemObject.Id.Equals(document.Id)).ToList();
                CardModel.ItemsFiltered = CardModel.ItemsFiltered?.Where(f => f.CardListItemObject == null || !f.CardListItemObject.Id.Equals(document.Id)).ToList();
            }

            return Refresh();
        }


        /// <summary>
        /// Same as the other overload, keyed by the Id string.
        /// </summary>
        public Task DeleteDocument(string documentId)
        {
            var documentToRemove = CardModel.Items?.FirstOrDefault(f => f.CardListItemObject != null && f.CardListItemObject.Id.Equals(documentId));

            if (documentToRemove != null)
            {
                CardModel.Items = CardModel.Items?.Where(f => f.CardListItemObject == null || !f.CardListItemObject.Id.Equals(documentId)).ToList();
                CardModel.ItemsFiltered = CardModel.ItemsFiltered?.Where(f => f.CardListItemObject == null || !f.CardListItemObject.Id.Equals(documentId)).ToList();
            }

            return Refresh();
        }

        /// <summary>
        /// Reads the static register state. The cascaded service is cast to its concrete view model
        /// to reach Document, and the cast throws InvalidCastException if the service is another
        /// implementation. Returns null when neither state is set, and then no card is removed.
        /// </summary>
        private DocumentHeadDto? GetActiveDocument()
        {
            if (RegisterStateViewModel.IsInvoiceState)
            {
                return ((RegisterInvoiceViewModel)InvoiceViewModel).Document;
            }
            else if (RegisterStateViewModel.IsDeliveryNoteState)
            {
                return ((RegisterDeliveryNoteViewModel)DeliveryNoteViewModel).Document;
            }

            return null;
        }

        /// <summary>
        /// Removes at most one card: the first whose object has the active document's Id.
        /// </summary>
        private void RemoveActiveDocument(List<CardListItem<DocumentHeadDto>> documentsCardList)
        {
            var activeDocument = GetActiveDocument();

            if (activeDocument != null)
            {
                var activeDocumentItem = documentsCardList
                    .FirstOrDefault(f => f.CardListItemObject != null && f.CardListItemObject.Id == activeDocument.Id);

                if (activeDocumentItem != null)
                {
                    documentsCardList.Remove(activeDocumentItem);
                }
            }
        }

        /// <summary>
        /// Counts every card, not only those matching the search; 0 while Items is null.
        /// </summary>
        public int GetDocumentsCount()
        {
            return CardModel.Items?.Count() ?? 0;
        }


        /// <summary>
        /// InvokeAsync lets this be called from threads outside the renderer, as UpdateDocument's
        /// Task.Run does.
        /// </summary>
        public Task Refresh()
        {
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Empties both lists without re-rendering and without invoking OnDiscardAll; the caller
        /// must call Refresh to show the change.
        /// </summary>
        public void DiscardAll()
        {
            CardModel.Items = [];
            CardModel.ItemsFiltered = [];
        }
    }
}
