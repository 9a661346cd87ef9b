/*
 * Renders a collapsible top navigation panel that lists the register's draft invoices and delivery
 * notes in a card list, and turns the card list's callbacks into actions on the two register view
 * models. The card list pulls its data through GetDraftDocuments, which loads both draft kinds at
 * the same time and maps them to DocumentHeadDto. A header "discard" or footer "continue" action
 * asks for confirmation where needed, switches the register state if required, calls the matching
 * view model, then updates the card list and hides the panel. The DocumentCardList and TopNav
 * fields are set by reference capture during rendering, so they are null until the first render
 * completes. Parent code can call Refresh, UpdateDraft, DeleteDraft and GetDraftCount to keep the
 * list in step with edits made elsewhere.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.DTOs.Document;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.Document.Services;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Presentation.Client.Shared.Components.Invoice;
using miteRen.Common.UI.Shared.Model.CardList;
using miteRen.Common.Enumerations;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class RegisterDraftDocuments:ComponentBase
{
    /// <summary>
    /// Set by the reference capture at the end of BuildRenderTree, so it is null before the first
    /// render. It is used only to hide the panel once a draft is opened, a new document is started,
    /// or all drafts are discarded.
    /// </summary>
    private TopSideNav? TopNav { get; set; }
    [CascadingParameter] public RegisterInvoiceViewModel? InvoiceViewModel { get; set; }
    [CascadingParameter] public RegisterDeliveryNoteViewModel? DeliveryNoteViewModel { get; set; }
    /// <summary>
    /// Used only for the discard question text and for discarding all drafts. It is dereferenced
    /// with ! whenever the invoice branch runs, so it must be cascaded together with
    /// InvoiceViewModel.
    /// </summary>
    [CascadingParameter] public IDraftDocumentService<RegisterInvoice, RegisterInvoiceItem>? InvoiceInterface { get; set; }
    [CascadingParameter] public IDraftDocumentService<RegisterDeliveryNote, RegisterDeliveryNoteItem>? DeliveryNoteInterface { get; set; }

    /// <summary>
    /// Raised only after the view models have been reset to a new document, both from OnNewDocument
    /// and from OnDiscardAll.
    /// </summary>
    [Parameter] public EventCallback OnNewDocumentClicked { get; set; }

        /// <summary>
        /// The sequence numbers 0 to 25 are fixed literals so that Blazor's diffing can match
        /// frames between renders. Keep them constant and unique instead of computing them. The
        /// title is read from the card list at render time, so the first render shows no count
        /// because the list has not been captured yet.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TopSideNav>(0);
            builder.AddComponentParameter(1, "DeferredChildRender", true);
            // The panel is visible only when the register is in neither compound edit nor
            // technical correction.
            builder.AddComponentParameter(2, "IsVisible", !RegisterStateViewModel.IsCompoundEdit && !RegisterStateViewModel.IsTechnicalCorrection);
            builder.AddComponentParameter(3, "ExpandMenuTitle", GetDraftDocumentsCountText());
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(navBuilder =>
            {
                navBuilder.OpenComponent<RegisterLayoutLeft>(5);
                navBuilder.AddComponentParameter(6, "SideNavHeight", "calc(80vh / var(--zoom))");
                navBuilder.AddAttribute(7, "Row1", (RenderFragment)(rowBuilder => { }));
                navBuilder.AddAttribute(8, "Row2", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenElement(9, "span");
                    rowBuilder.OpenElement(10, "span");
                    rowBuilder.AddAttribute(11, "class", "openDocuments");
                    rowBuilder.AddContent(12, Loc.GetDraftOpen());
                    rowBuilder.CloseElement();
                    rowBuilder.CloseElement();
                }));
                navBuilder.AddAttribute(13, "Row3", (RenderFragment)(rowBuilder =>
                {
                    rowBuilder.OpenElement(14, "div");
                    rowBuilder.AddAttribute(15, "style", "height:100%;width:100%;");
                    rowBuilder.OpenComponent<DocumentCardList>(16);
                    // Each callback is created with this component as receiver, so Blazor
                    // re-renders the component after the handler finishes. That re-render
                    // refreshes the count in the title.
                    rowBuilder.AddComponentParameter(17, "OnNewDocument", EventCallback.Factory.Create(this, OnNewDocument));
                    rowBuilder.AddComponentParameter(18, "OnDiscardAll", EventCallback.Factory.Create(this, OnDiscardAll));
                    rowBuilder.AddComponentParameter(19, "OnSearch", EventCallback.Factory.Create<string>(this, OnSearch));
                    rowBuilder.AddComponentParameter(20, "HeaderActionClicked",
                        EventCallback.Factory.Create<CardActionResponseModel<DocumentHeadDto>>(this, OnDocumentHeaderActionClicked));
                    rowBuilder.AddComponentParameter(21, "FooterActionClicked",
                        EventCallback.Factory.Create<CardActionResponseModel<DocumentHeadDto>>(this, OnDocumentFooterActionClicked));
                    // Passed as a plain delegate, not an EventCallback, so the card list can call
                    // it and receive the loaded list back.
                    rowBuilder.AddComponentParameter(22, "OnGetData", (Func<Task<List<DocumentHeadDto>>>)GetDraftDocuments);
                    // InvoiceViewModel is dereferenced here, so rendering requires the invoice
                    // view model to be cascaded.
                    rowBuilder.AddComponentParameter(23, "Currency", InvoiceViewModel!.Currency);
                    rowBuilder.AddComponentReferenceCapture(24, value => DocumentCardList = (DocumentCardList)value);
                    rowBuilder.CloseComponent();
                    rowBuilder.CloseElement();
                }));
                navBuilder.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(25, value => TopNav = (TopSideNav)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Both loads start before the single await, so they run concurrently. A missing view model
        /// is replaced by an empty list. The result is sized up front and keeps invoices first,
        /// then delivery notes. For example, 3 invoices and 2 notes give capacity 5, with invoices
        /// at indices 0–2 and notes at 3–4.
        /// </summary>
        protected async Task<List<DocumentHeadDto>> GetDraftDocuments()
        {
            var invoiceTask = InvoiceViewModel?.GetDraftDocuments() ?? Task.FromResult(new List<RegisterInvoice>());
            var deliveryNoteTask = DeliveryNoteViewModel?.GetDraftDocuments() ?? Task.FromResult(new List<RegisterDeliveryNote>());

            await Task.WhenAll(invoiceTask, deliveryNoteTask);

            // Reading Result does not block here, because WhenAll has already completed both
            // tasks.
            var result = new List<DocumentHeadDto>(invoiceTask.Result.Count + deliveryNoteTask.Result.Count);
            result.AddRange(Mapper.Map<List<DocumentHeadDto>>(invoiceTask.Result));
            result.AddRange(Mapper.Map<List<DocumentHeadDto>>(deliveryNoteTask.Result));

            return result;
        }

        /// <summary>
        /// Acts only on the "discard" action (compared without case) for items whose status is
        /// Draft. Any other action or status is ignored.
        /// </summary>
        private async Task OnDocumentHeaderActionClicked(CardActionResponseModel<DocumentHeadDto> response)
        {
            if (InvoiceViewModel == null && DeliveryNoteViewModel == null)
                return;

            if (response.Item == null)
                return;

            if (response.Action.ToLower().Equals("discard"))
            {
                if (response.Item.DocumentStatus == DocumentStatus.Draft)
                {
                    if (DialogService == null)
                        return;

                    // A card list that has not been captured counts as "cannot delete", which
                    // leads to the error dialog below.
                    bool canDelete = DocumentCardList?.CanDelete(response.Item) == true;

                    if (canDelete)
                    {
                        string message = string.Empty;
                        // The question text is chosen by the item's runtime type. An item of
                        // neither type leaves the message empty.
                        if (response.Item is RegisterInvoice)
                        {
                            message = InvoiceInterface!.DraftDiscardQuestionText(response.Item.DraftName ?? string.Empty);
                        }
                        else if (response.Item is RegisterDeliveryNote)
                        {
                            message = DeliveryNoteInterface!.DraftDiscardQuestionText(response.Item.DraftName ?? string.Empty);
                        }

                        // The Yes button is styled as active and Enter confirms. Any result other
                        // than true, including dismissing the dialog, stops the discard.
                        var confirmation = await DialogService.ShowYesNoMessageBox(
                            CommonLoc.GetCommonTextConfirmation(),
                            new MarkupString(message),
                            btnYes => btnYes.ButtonType = SDialogButtonType.Active,
                            null, null,
                            dialog => { dialog.Width = "300px"; dialog.EnterConfirms = true; });

                        if (confirmation != true)
                            return;

                        // The open document's id is recorded before discarding, because
                        // DiscardDraftDocument may change the view model's Document. The
                        // comparison further down needs the id from before that change.
                        string currentOpenedId = string.Empty;
                        if (RegisterStateViewModel.IsInvoiceState)
                        {
                            currentOpenedId = InvoiceViewModel?.Document?.Id ?? string.Empty;
                        }
                        else if (RegisterStateViewModel.IsDeliveryNoteState)
                        {
                            currentOpenedId = DeliveryNoteViewModel?.Document?.Id ?? string.Empty;
                        }

                        var deletingId = response.Item.Id;

                        bool success = false;

                        // Both flags passed to DiscardDraftDocument are true when the register
                        // currently shows this document kind and false otherwise.
                        if (response.Item is RegisterInvoice && InvoiceViewModel != null)
                        {
                            if (RegisterStateViewModel.IsInvoiceState)
                            {
                                success = await InvoiceViewModel.DiscardDraftDocument(response.Item.Id, true, true);
                            }
                            else
                            {
                                success = await InvoiceViewModel.DiscardDraftDocument(response.Item.Id, false, false);
                            }
                        }
                        else if (response.Item is RegisterDeliveryNote && DeliveryNoteViewModel != null)
                        {
                            if (RegisterStateViewModel.IsDeliveryNoteState)
                            {
                                success = await DeliveryNoteViewModel.DiscardDraftDocument(response.Item.Id, true, true);
                            }
                            else
                            {
                                success = await DeliveryNoteViewModel.DiscardDraftDocument(response.Item.Id, false, false);
                            }
                        }

                        // The card is removed only when the discard succeeded, so a failed discard
                        // leaves the draft visible in the list.
                        if (success)
                        {
                            DocumentCardList?.RemoveItem(response.Item);
                            DocumentCardList?.Refresh();
                        }

                        // If the discarded draft was the invoice being edited, a fresh invoice is
                        // started so the register does not keep a deleted draft open. A discarded
                        // delivery note that was open is replaced by DiscardDraftDocument itself.
                        if (success && currentOpenedId == deletingId)
                        {
                            if (RegisterStateViewModel.IsInvoiceState && InvoiceViewModel != null)
                                await InvoiceViewModel.InitializeNewDocument(true, null, true, false);
                        }
                    }
                    else
                    {
                        // Shown when the card list reports that this draft cannot be deleted.
                        await DialogService.ShowMessageBox(
                            CommonLoc.GetCommonTextError(),
                            Loc.GetDraftCannotDiscard(),
                            "OK", null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Acts only on the "continue" action for Draft items. If the draft belongs to the document
        /// kind the register is not showing, the register state is switched and the navigation
        /// container re-rendered before the draft is loaded.
        /// </summary>
        private async Task OnDocumentFooterActionClicked(CardActionResponseModel<DocumentHeadDto> response)
        {
            if (InvoiceViewModel == null && DeliveryNoteViewModel == null)
                return;

            if (response.Item == null)
                return;

            if (response.Action.ToLower().Equals("continue"))
            {
                if (response.Item.DocumentStatus == DocumentStatus.Draft)
                {
                    bool success;

                    if (response.Item is RegisterInvoice)
                    {
                        if (RegisterStateViewModel.IsDeliveryNoteState)
                        {
                            // The state switch goes through DeliveryNoteViewModel in both
                            // branches, so that view model must be cascaded whenever a switch
                            // happens.
                            await DeliveryNoteViewModel!.GoToState(RegisterInvoiceState.InvoiceNew);
                            await (DeliveryNoteViewModel.RegisterNavigationContainer?.Rerender() ?? Task.CompletedTask);
                        }

                        if (InvoiceViewModel != null)
                        {
                            success = await InvoiceViewModel.InitializeFromDraftDocument(response.Item.Id, false, true, true, false);
                        }
                        else
                        {
                            success = false;
                        }

                        if (success)
                        {
                            // After a successful load the list is reloaded from GetDraftDocuments
                            // and the panel is closed.
                            await (DocumentCardList?.ReloadData() ?? Task.CompletedTask);
                            TopNav?.Hide();
                        }
                    }
                    else if (response.Item is RegisterDeliveryNote)
                    {
                        if (RegisterStateViewModel.IsInvoiceState)
                        {
                            await DeliveryNoteViewModel!.GoToState(RegisterInvoiceState.DeliveryNoteNew);
                            await (DeliveryNoteViewModel.RegisterNavigationContainer?.Rerender() ?? Task.CompletedTask);
                        }

                        if (DeliveryNoteViewModel != null)
                        {
                            // Unlike the invoice call above, the fourth argument here is false.
                            success = await DeliveryNoteViewModel.InitializeFromDraftDocument(response.Item.Id, false, true, false, false);
                        }
                        else
                        {
                            success = false;
                        }

                        if (success)
                        {
                            await (DocumentCardList?.ReloadData() ?? Task.CompletedTask);
                            TopNav?.Hide();
                        }
                    }

                    // Re-renders even when loading failed, so the title count always reflects the
                    // current list.
                    await InvokeAsync(StateHasChanged);
                }
            }
        }
        /// <summary>
        /// Resets both view models, not just the active one, before notifying the parent.
        /// isCurrentNew is true only when a document exists and has no items. A null Document gives
        /// false, while a document with no items gives true.
        /// </summary>
        protected async Task OnNewDocument()
        {
            if (InvoiceViewModel != null)
            {
                bool isCurrentNew = InvoiceViewModel.Document != null && !InvoiceViewModel.HasItems();
                await InvoiceViewModel.InitializeNewDocument(isCurrentNew, null, true, false);
            }

            if (DeliveryNoteViewModel != null)
            {
                bool isCurrentNew = DeliveryNoteViewModel.Document != null && !DeliveryNoteViewModel.HasItems();
                await DeliveryNoteViewModel.InitializeNewDocument(isCurrentNew, null, true, false);
            }

            await OnNewDocumentClicked.InvokeAsync();
            TopNav?.Hide();
        }

        /// <summary>
        /// Runs only after the user confirms. It discards the stored drafts of each kind whose view
        /// model is present and clears the card list locally instead of reloading it. It then
        /// starts a new document only in the currently active register state, notifies the parent
        /// and closes the panel.
        /// </summary>
        protected async Task OnDiscardAll()
        {
            var confirmation = await DialogService.ShowYesNoMessageBox(
                Loc.GetInvoicesDiscardAllDialogTitle(),
                Loc.GetInvoicesDiscardAllDialogMessage(),
                null, null, null,
                s => s.EnterConfirms = true);

            if (confirmation != true)
                return;

            if (InvoiceViewModel != null)
            {
                await InvoiceInterface!.DiscardAllDrafts();
            }
            if (DeliveryNoteViewModel != null)
            {
                await DeliveryNoteInterface!.DiscardAllDrafts();
            }

            DocumentCardList?.DiscardAll();

            if (RegisterStateViewModel.IsInvoiceState && InvoiceViewModel != null)
            {
                bool isCurrentNew = InvoiceViewModel.Document != null && !InvoiceViewModel.HasItems();
                await InvoiceViewModel.InitializeNewDocument(isCurrentNew, null, true, false);
            }
            else if (RegisterStateViewModel.IsDeliveryNoteState && DeliveryNoteViewModel != null)
            {
                bool isCurrentNew = DeliveryNoteViewModel.Document != null && !DeliveryNoteViewModel.HasItems();
                await DeliveryNoteViewModel.InitializeNewDocument(isCurrentNew, null, true, false);
            }

            await OnNewDocumentClicked.InvokeAsync();
            DocumentCardList?.Refresh();
            TopNav?.Hide();
        }


        protected Task OnSearch(string searchText)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Awaits the card list refresh, then re-renders through InvokeAsync so it can be called
        /// from outside the renderer's context. The re-render also recomputes the title count.
        /// </summary>
        public async Task Refresh()
        {
            if (DocumentCardList != null)
            {
                await DocumentCardList.Refresh();
            }
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Does nothing when the card list has not been captured yet.
        /// </summary>
        public void UpdateDraft(DocumentHeadDto document)
        {
            DocumentCardList?.UpdateDocument(document);
        }

        /// <summary>
        /// Returns a completed task when no card list exists, so callers can always await it.
        /// </summary>
        public Task DeleteDraft(DocumentHeadDto document)
        {
            return DocumentCardList?.DeleteDocument(document) ?? Task.CompletedTask;
        }

        /// <summary>
        /// Returns 0 before the first render, when the card list is still null.
        /// </summary>
        public int GetDraftCount()
        {
            return DocumentCardList?.GetDocumentsCount() ?? 0;
        }

        private DocumentCardList? DocumentCardList;

        /// <summary>
        /// Builds the panel title from the localized drafts text, adding the count only when it is
        /// non-zero. For example, 4 drafts give the text followed by " (4)", while 0 drafts or no
        /// list give the plain text.
        /// </summary>
        private string GetDraftDocumentsCountText()
        {
            if (DocumentCardList == null)
            {
                return Loc.GetInvoicesDrafts();
            }

            var result = new System.Text.StringBuilder(Loc.GetInvoicesDrafts());
            var countDraftDocuments = DocumentCardList.GetDocumentsCount();

            // Append " (count)" if count is not zero
            if (countDraftDocuments != 0)
            {
                result.Append($" ({countDraftDocuments})");
            }

            return result.ToString();
        }

        /// <summary>
        /// Injected services are initialized to null! only to satisfy nullable analysis; Blazor
        /// assigns them before the component is used.
        /// </summary>
        [Inject] private IMapper Mapper { get; set; } = null!;
        [Inject] private CommonLocalizer CommonLoc { get; set; } = null!;
        [Inject] private ClientLocalizer Loc { get; set; } = null!;
        [Inject] private ISDialogService? DialogService { get; set; } = null!;
    }
