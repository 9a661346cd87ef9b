/*
 * Code-behind for the register's delivery-note editing panel. It takes its shared state from the
 * cascaded RegisterDeliveryNoteViewModel and handles UI events for partner, shop, order book,
 * discounts, VAT calculation and price segment. Each event writes to
 * DeliveryNoteViewModel.Document, refreshes dependent children (head, analytics, autocompletes)
 * and persists through UpdateDeliveryNoteCommand sent with MediatR. Most handlers keep that order:
 * change the document, refresh the children, call RefreshAnalytics, and save last so the stored
 * document holds every change. Rendering is gated: ShouldRender passes only once per
 * ShouldRerender flag, so code that changes what is visible sets the flag before asking for a
 * render.
 */
using AutoMapper;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Core.Application.Client.Common;
using miteRen.Core.Application.Client.Features.LegalPersons.Queries;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common;
using miteRen.Logger.Interfaces;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Model.Register.DeliveryNote;
using miteRen.Presentation.Client.Shared.Components.LegalPerson;
using miteRen.Common.UI.Shared.Layout;
using miteRen.Common.UI.Shared.Layout.TopBottomLayout;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Dialog;
using Telerik.Blazor;
using miteRen.Common.UI.Shared.Layout.MultiRowLayout;

namespace miteRen.Presentation.Client.Shared.Components.Register.DeliveryNote;

public partial class RegisterNavigationReadyToEditDeliveryNoteState : ComponentBase
{
    [Inject]
    private IPosParameterService PosParameterService { get; set; }
    [Inject]
    private ICommonParametersLoader ParameterLoader { get; set; }
    [Inject]
    private ISDialogService DialogService { get; set; }
    [Inject]
    private IPosDialogService PosDialogs { get; set; }
    [Inject]
    private ILogger Logger { get; set; }
    [Inject]
    private IMediator Mediator { get; set; }
    [Inject]
    private IMapper Mapper { get; set; }
    [Inject]
    private CommonLocalizer CommonLoc { get; set; } = default!;
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;
    [Inject]
    private RegisterLayoutService LayoutService { get; set; } = default!;
    /// <summary>
    /// Labels for the three header discount fields. They are filled once in OnInitialized from the
    /// configured names or from localized defaults.
    /// </summary>
    private string Discount1Text { get; set; } = string.Empty;
    private string Discount2Text { get; set; } = string.Empty;
    private string Discount3Text { get; set; } = string.Empty;
    /// <summary>
    /// Both view models come from an ancestor. Most handlers dereference DeliveryNoteViewModel
    /// without a null check, so they require it to be supplied.
    /// </summary>
    [CascadingParameter]
    public RegisterDeliveryNoteViewModel DeliveryNoteViewModel { get; set; }
    [CascadingParameter]
    public RegisterViewModel RegisterViewModel { get; set; } 
    [Parameter]
    public EventCallback OnNavigationClicked { get; set; }
    /// <summary>
    /// One-shot render flag read and reset by ShouldRender. Other code sets it through
    /// RegisterNavigationContainer's reference to this component type.
    /// </summary>
    public bool ShouldRerender { get; set; } = false;

    /// <summary>
    /// All four conditions must hold. For example, a finished document with
    /// ShowLastFinishedDocumentPanel true still stays hidden unless the register state is
    /// PosClosing.
    /// </summary>
    private bool IsLastFinishedDocumentPanelVisible
    {
        get =>
            DeliveryNoteViewModel is not null &&
            DeliveryNoteViewModel.ShowLastFinishedDocumentPanel &&
            DeliveryNoteViewModel.LastFinishedDocument is not null &&
            RegisterStateViewModel.RegisterState == RegisterInvoiceState.PosClosing;
    }

    /// <summary>
    /// If the view model or its parameters are null, the lifted comparison of null with the enum
    /// value is false, so only ShowDeliveryNoteShop decides.
    /// </summary>
    private bool HasSecondHeaderRow =>
        DeliveryNoteViewModel?.ParameterLoader.CommonParameters?.DeliveryNoteHeadMode == (int)DeliveryNoteHeadType.UseOrderBookPrice ||
        ParameterLoader.ShowDeliveryNoteShop;

    public int ActiveTab { get; set; } = 0;

    /// <summary>
    /// References to child components. Uses of DeliveryNoteHead and DeliveryNoteAnalyticsRef in
    /// this file check for null before calling them.
    /// </summary>
    public DeliveryNoteHead DeliveryNoteHead { get; set; }
    public DeliveryNoteAnalytics DeliveryNoteAnalyticsRef { get; set; }
    public DeliveryNoteAdvances DeliveryNoteAdvances { get; set; }
    public InvoiceLogin InvoiceLogin { get; set; }

    /// <summary>
    /// Used only in order-book price mode. Every use here is guarded for null.
    /// </summary>
    private SAutoComplete<OrderBookDto> OrderBookAutoComplete { get; set; }



    /// <summary>
    /// For each discount, a null or empty configured name falls back to the localized default
    /// label. For example, Discount1Name "Rabat" gives the label "Rabat", while null gives
    /// Loc.GetDeliveryNotesDeliveryNoteDiscount1(). DeliveryNoteViewModel is dereferenced here, so
    /// it must already be cascaded.
    /// </summary>
    protected override void OnInitialized()
    {
        base.OnInitialized();

        if (string.IsNullOrEmpty(DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount1Name ?? string.Empty))
        {
            Discount1Text = Loc.GetDeliveryNotesDeliveryNoteDiscount1();
        }
        else
        {
            Discount1Text = DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount1Name ?? string.Empty;
        }

        if (string.IsNullOrEmpty(DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount2Name ?? string.Empty))
        {
            Discount2Text = Loc.GetDeliveryNotesDeliveryNoteDiscount2();
        }
        else
        {
            Discount2Text = DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount2Name ?? string.Empty;
        }

        if (string.IsNullOrEmpty(DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount3Name ?? string.Empty))
        {
            Discount3Text = Loc.GetDeliveryNotesDeliveryNoteDiscount3();
        }
        else
        {
            Discount3Text = DeliveryNoteViewModel.ParameterLoader.CommonParameters?.Discount3Name ?? string.Empty;
        }
    }

    /// <summary>
    /// Runs its work only after the first render, once child components exist. It syncs the header
    /// with the current document, then pushes the document's partner into the legal person search.
    /// The value SetPartner returns replaces Document.LegalPerson.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (firstRender)
        {
            if (DeliveryNoteViewModel != null)
            {
                DeliveryNoteViewModel.RegisterHeader?.ChangeDocument(DeliveryNoteViewModel.Document);
                // The null-coalescing to a completed task keeps the await valid when there is no
                // header.
                await (DeliveryNoteViewModel.RegisterHeader?.Refresh() ?? Task.CompletedTask);

                if (DeliveryNoteViewModel.LegalPersonSearch != null)
                {
                    DeliveryNoteViewModel.Document.LegalPerson = await DeliveryNoteViewModel.LegalPersonSearch.SetPartner(Mapper.Map<LegalPersonInfoDto>(DeliveryNoteViewModel.Document.ToLegalPersonDto()));
                }

                // The order book object takes precedence. The id is used only when the object is
                // null and the id is non-empty.
                if ((DeliveryNoteViewModel.ParameterLoader.CommonParameters?.DeliveryNoteHeadMode ?? 0) == (int)DeliveryNoteHeadType.UseOrderBookPrice
                    && OrderBookAutoComplete != null)
                {
                    if (DeliveryNoteViewModel.Document.OrderBook != null)
                    {
                        await OrderBookAutoComplete.SetByObject(DeliveryNoteViewModel.Document.OrderBook);
                    }
                    else if (!string.IsNullOrEmpty(DeliveryNoteViewModel.Document.OrderBookId))
                    {
                        await OrderBookAutoComplete.SetById(DeliveryNoteViewModel.Document.OrderBookId);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Stores the left pane width as a percentage on the layout service. The returned task is the
    /// settings save.
    /// </summary>
    protected Task OnLayoutSplitterResized(LeftRightSplitterResizeEventArgs args)
    {
        LayoutService.DeliveryNoteLeftSideWidth = args.LeftSizeInPercent;
        return LayoutService.SaveSettings();
    }


    private Task OnDraftNewInvoiceClicked()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Reuses the navigation menu's logout entry: it finds the item with Id "miLogout" and invokes
    /// the menu callback with a cancellable args wrapper. If there are no menu items or no such
    /// item, nothing happens.
    /// </summary>
    private async Task OnCashierClick()
    {
        if (DeliveryNoteViewModel?.RegisterNavigationContainer?.MenuItems != null)
        {
            var logoutButton = DeliveryNoteViewModel.RegisterNavigationContainer.MenuItems.FirstOrDefault(f => f.Id.Equals("miLogout"));

            if (logoutButton != default)
            {
                var args = new EventArgsWithCancel<RegisterMenuItem>(logoutButton);
                await DeliveryNoteViewModel.RegisterNavigationContainer.OnMenuItemCallback.InvokeAsync(args);
            }
        }
    }

    private async Task SynchronizeDeliveryNotes()
    {
        // The prompt shows the number of unsynchronized notes (0 when null) and the last sync
        // error (empty when null).
        var dialogResult = await DeliveryNoteViewModel.PosDialogService.GetResynchronizePromptDialog(DocumentType.DeliveryNote, DeliveryNoteViewModel.UnsynchronizedDeliveryNotes ?? 0, DeliveryNoteViewModel.UnsyncError ?? string.Empty);

        // Requests one rerender of the editing component held by the navigation container,
        // whatever the user answers.
        if (DeliveryNoteViewModel.RegisterNavigationContainer is not null)
        {
            DeliveryNoteViewModel.RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.ShouldRerender = true;
        }

        if (dialogResult == SDialogButtonId.Yes)
        {
            // IsSynchronized is cleared before the sync starts. The call is not awaited here, so
            // the flag becomes true again only through the callback.
            DeliveryNoteViewModel.IsSynchronized = false;
            DeliveryNoteViewModel.SyncDeliveryNotes(() =>
            {
                DeliveryNoteViewModel.IsSynchronized = true;
                return Task.CompletedTask;
            });
        }
        else if (dialogResult == SDialogButtonId.NoSynchronize)
        {
            // NoSynchronize marks the unsynchronized notes for the query and returns to the
            // register menu. Any other answer does nothing further.
            DeliveryNoteViewModel.SetUnsynchronizedDeliveryNoteToQuery();
            await DeliveryNoteViewModel.GoToState(RegisterInvoiceState.RegisterMenu, true);
        }
    }


    /// <summary>
    /// Null-safe forwarding to the view model. Null is passed through to reset suggestions.
    /// </summary>
    private void ApplyLegalPersonSuggestions(LegalPersonDto legalPerson)
    {
        DeliveryNoteViewModel?.ApplyLegalPersonSuggestions(legalPerson);
    }

    private void ApplyOrderBookSuggestions(OrderBookDto orderBook)
    {
        DeliveryNoteViewModel?.ApplyOrderBookSuggestions(orderBook);
    }

    /// <summary>
    /// Order matters here. The view model's partner is updated first, then the item container, the
    /// head and the item container's mapped LegalPersonDto. The shop is cleared when the partner is
    /// null. Analytics refresh and the save come last, so they see all the earlier changes.
    /// </summary>
    protected async Task OnSelectPartner(LegalPersonInfoDto selectedPartner, LegalPersonSelectionType legalPersonSelectionType)
    {
        if (DeliveryNoteViewModel != null)
        {
            await DeliveryNoteViewModel.UpdateInvoiceLegalPerson(selectedPartner, legalPersonSelectionType, true);
        }

        if (DeliveryNoteViewModel?.ItemsContainer != null)
        {
            DeliveryNoteViewModel.ItemsContainer.OnLegalPersonChanged(selectedPartner);
        }

        if (DeliveryNoteHead != null)
        {
            await DeliveryNoteHead.OnLegalPersonChanged(selectedPartner);
        }

        if (DeliveryNoteViewModel?.ItemsContainer != null)
        {
            DeliveryNoteViewModel.ItemsContainer.UpdateLegalPerson(Mapper.Map<LegalPersonDto>(selectedPartner));
        }

        if (selectedPartner == null)
        {
            if (DeliveryNoteViewModel?.ShopAutoComplete != null)
            {
                await DeliveryNoteViewModel.ShopAutoComplete.SetByObject(null);
            }
        }
        // Also called with a null partner, so the view model's suggestions are reset in that case.
        ApplyLegalPersonSuggestions(selectedPartner);

        await RefreshAnalytics();
        await UpdateDeliveryNote();
    }



    /// <summary>
    /// Without a view model this returns a completed task instead of null.
    /// </summary>
    protected Task OnSelectAdvance(AdvanceDto selectedAdvance)
    {
        return DeliveryNoteViewModel?.AddSelectedAdvanceRequest(selectedAdvance) ?? Task.CompletedTask;
    }

    /// <summary>
    /// Attaches the found advances to the current partner. When the document has no partner, they
    /// are dropped.
    /// </summary>
    private void OnAdvancesFound(List<AdvanceDto> advances)
    {

        if (DeliveryNoteViewModel.Document.LegalPerson == null)
        {
            return;
        }

        DeliveryNoteViewModel.Document.LegalPerson.Advances = advances;
    }

    private async Task OnLegalPersonClear(bool onChangeTrigger = true)
    {
        // Clears the partner through the same update path as a selection, with the Normal
        // selection type and the caller's onChangeTrigger.
        var isUpdated = await DeliveryNoteViewModel.UpdateInvoiceLegalPerson(null, LegalPersonSelectionType.Normal, onChangeTrigger);
        ApplyLegalPersonSuggestions(null);
        await RefreshAnalytics();
        await UpdateDeliveryNote();
        if (DeliveryNoteViewModel.RegisterNavigationContainer is not null)
        {
            DeliveryNoteViewModel.RegisterNavigationContainer.RegisterNavigationReadyToEditDeliveryNoteState.ShouldRerender = true;
        }
    }

    protected async Task OnNewDeliveryNoteClicked()
    {
        // The current document's draft name is reused. The dialog asks for a name only when that
        // is empty and AskDraftName is set.
        var draftName = DeliveryNoteViewModel.Document?.DraftName;

        if (string.IsNullOrEmpty(draftName) && DeliveryNoteViewModel.AskDraftName)
        {
            draftName = await PosDialogs.GetDraftNameDialog();
        }

        if (DeliveryNoteViewModel != null)
        {
            if (DeliveryNoteViewModel.Document != null)
            {
                // The first argument is true only when the current document has no items and no
                // customer id. For example, an untouched draft gives true, while a document with
                // one item gives false. Without a document it is false.
                await DeliveryNoteViewModel.InitializeNewDocument(
                    (!DeliveryNoteViewModel.Document.Items.Any() && string.IsNullOrEmpty(DeliveryNoteViewModel.Document.CustomerId)),
                    draftName);
            }
            else
            {
                await DeliveryNoteViewModel.InitializeNewDocument(false, draftName);
            }
        }


        if (DeliveryNoteViewModel != null && DeliveryNoteViewModel.LegalPersonSearch != null)
        {
            await DeliveryNoteViewModel.LegalPersonSearch.Clear();
        }

        if (DeliveryNoteViewModel != null && DeliveryNoteViewModel.ShopAutoComplete != null)
        {
            await DeliveryNoteViewModel.ShopAutoComplete.Clear();
        }

        // Explicit rerender, because ShouldRender otherwise blocks the StateHasChanged call.
        ShouldRerender = true;
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Handles a legal person id entered directly. An empty id clears the partner, resets the
    /// search with an empty LegalPersonInfoDto, and clears the shop. Otherwise the partner is
    /// loaded by id through MediatR.
    /// </summary>
    private async Task OnLegalPersonIdChanged(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            await DeliveryNoteViewModel.UpdateLegalPerson(null);
            if (DeliveryNoteViewModel?.LegalPersonSearch != null)
            {
                await DeliveryNoteViewModel.LegalPersonSearch.SetPartner(new LegalPersonInfoDto(), false, true);
            }
            if (DeliveryNoteViewModel != null && DeliveryNoteViewModel.ShopAutoComplete != null)
            {
                await DeliveryNoteViewModel.ShopAutoComplete.Clear();
            }
            ApplyLegalPersonSuggestions(null);
            await RefreshAnalytics();
            await UpdateDeliveryNote();
        }
        else
        {
            var query = new GetLegalPersonByIdQuery() { Id = id };
            var legalPersonQueryResult = await Mediator.Send(query);
            // A null or failed query result leaves the document and controls untouched.
            if (legalPersonQueryResult != null && legalPersonQueryResult.Succeeded)
            {
                if (legalPersonQueryResult.Data != null)
                {
                    var legalPersonInfo = Mapper.Map<LegalPersonInfoDto>(legalPersonQueryResult.Data);

                    var isUpdated = await DeliveryNoteViewModel.UpdateLegalPerson(legalPersonInfo);
                    // The search control is updated only when the view model reports a change. The
                    // shop is cleared either way.
                    if (isUpdated)
                    {
                        if (DeliveryNoteViewModel?.LegalPersonSearch != null)
                        {
                            await DeliveryNoteViewModel.LegalPersonSearch.SetPartner(legalPersonInfo);
                        }
                    }

                    if (DeliveryNoteViewModel != null && DeliveryNoteViewModel.ShopAutoComplete != null)
                    {
                        await DeliveryNoteViewModel.ShopAutoComplete.Clear();
                    }
                    ApplyLegalPersonSuggestions(legalPersonInfo);
                    await RefreshAnalytics();
                    await UpdateDeliveryNote();
                }
                else
                {
                    // A successful query with no data clears the partner, but unlike an empty id
                    // it leaves the search and shop controls as they are.
                    await DeliveryNoteViewModel.UpdateLegalPerson(null);
                    ApplyLegalPersonSuggestions(null);
                    await RefreshAnalytics();
                    await UpdateDeliveryNote();
                }
            }
        }
    }

    private string OrderBookDisplayText(OrderBookDto orderBook)
    {
        return orderBook.IdName;
    }

    /// <summary>
    /// Selecting an order book copies its id and Consignment onto the document. Clearing it nulls
    /// only the id, leaving Consignation as it was. The head is refreshed before analytics and the
    /// save.
    /// </summary>
    private async Task SelectedOrderBookChanged(OrderBookDto orderBook)
    {
        DeliveryNoteViewModel.Document.OrderBook = orderBook;

        if (orderBook != null)
        {
            DeliveryNoteViewModel.Document.OrderBookId = orderBook.Id;
            DeliveryNoteViewModel.Document.Consignation = orderBook.Consignment;
            ApplyOrderBookSuggestions(orderBook);
        }
        else
        {
            DeliveryNoteViewModel.Document.OrderBookId = null;
            ApplyOrderBookSuggestions(null);
        }

        if (DeliveryNoteHead != null)
        {
            await DeliveryNoteHead.Refresh();
        }

        await RefreshAnalytics();
        await UpdateDeliveryNote();
        // Remembers the choice as the "DefaultOrderBook" POS parameter, or an empty string when
        // cleared, after the document is saved.
        await PosParameterService.SaveParameter("DefaultOrderBook", orderBook?.Id ?? string.Empty);
    }

    private Task RefreshAnalytics()
    {
        return DeliveryNoteAnalyticsRef?.Refresh() ?? Task.CompletedTask;
    }

    private async Task OnOrderBookSearchClicked()
    {
        // Opens the order book code table. Only a confirmed, non-null choice is applied, by
        // selecting its id in the autocomplete.
        var result = await PosDialogs.GetCodeTableDialog<miteRen.Core.Domain.Client.Entities.OrderBook, OrderBookDto>();

        if (result.confirmed && result.result != null)
        {
            await (OrderBookAutoComplete?.SetById(result.result.Id) ?? Task.CompletedTask);
        }
    }

    /// <summary>
    /// When the document has no partner with an id, the shop's legal person is loaded and pushed
    /// into the search control. Document.LegalPerson itself is not assigned here.
    /// </summary>
    private async Task SelectedShopChanged(ShopDto shop)
    {
        DeliveryNoteViewModel.Document.Shop = shop;

        if (shop != null && (DeliveryNoteViewModel.Document.LegalPerson == null || string.IsNullOrEmpty(DeliveryNoteViewModel.Document.LegalPerson.Id)))
        {
            var query = new GetLegalPersonByIdQuery() { Id = shop.LegalPersonId };
            var legalPersonQueryResult = await Mediator.Send(query);
            if (legalPersonQueryResult != null && legalPersonQueryResult.Succeeded && legalPersonQueryResult.Data != null)
            {
                if (DeliveryNoteViewModel.LegalPersonSearch != null)
                {
                    await DeliveryNoteViewModel.LegalPersonSearch.SetPartner(legalPersonQueryResult.Data);
                }
            }
        }

        // Recipient fields are copied from the shop. When the shop is cleared, they become empty
        // strings.
        DeliveryNoteViewModel.Document.RecipientName = shop?.Name1 ?? string.Empty;
        DeliveryNoteViewModel.Document.RecipientName2 = shop?.Name2 ?? string.Empty;
        DeliveryNoteViewModel.Document.RecipientAddress = shop?.Address ?? string.Empty;
        DeliveryNoteViewModel.Document.RecipientPost = shop?.PostNumber ?? string.Empty;

        await (DeliveryNoteHead?.Refresh() ?? Task.CompletedTask);
        await UpdateDeliveryNote();
    }

    private string ShopDisplayText(ShopDto shop)
    {
        return shop.IdName;
    }

    /// <summary>
    /// With no partner id, every shop passes. Otherwise only shops of that partner pass. For
    /// example, with partner "P1", a shop with LegalPersonId "P1" passes and one with "P2" does
    /// not.
    /// </summary>
    private bool ShopFilter(ShopDto shop)
    {
        if (DeliveryNoteViewModel.Document.LegalPerson == null || string.IsNullOrEmpty(DeliveryNoteViewModel.Document.LegalPerson.Id))
        {
            return true;
        }

        return (DeliveryNoteViewModel.Document.LegalPerson != null && shop.LegalPersonId.Equals(DeliveryNoteViewModel.Document.LegalPerson.Id));
    }

    private async Task OnShopSearchClicked()
    {
        // The dialog gets the same rule as ShopFilter as its row predicate.
        var result = await PosDialogs.GetCodeTableDialog<Shop, ShopDto>(default, default, default, shop => DeliveryNoteViewModel.Document.LegalPerson != null && !string.IsNullOrEmpty(DeliveryNoteViewModel.Document.LegalPerson.Id) ? DeliveryNoteViewModel.Document.LegalPerson != null && shop.LegalPersonId.Equals(DeliveryNoteViewModel.Document.LegalPerson.Id): true);

        if (result.confirmed && result.result != null)
        {
            // The shop is set on the document, the partner is filled only if missing, and the
            // autocomplete is set last. No save is sent from this handler.
            DeliveryNoteViewModel.Document.Shop = result.result;

            if (DeliveryNoteViewModel.Document.LegalPerson == null || string.IsNullOrEmpty(DeliveryNoteViewModel.Document.LegalPerson.Id))
            {
                var query = new GetLegalPersonByIdQuery() { Id = result.result.LegalPersonId };
                var legalPersonQueryResult = await Mediator.Send(query);
                if (legalPersonQueryResult != null && legalPersonQueryResult.Succeeded && legalPersonQueryResult.Data != null)
                {
                    if (DeliveryNoteViewModel.LegalPersonSearch != null)
                    {
                        await DeliveryNoteViewModel.LegalPersonSearch.SetPartner(legalPersonQueryResult.Data);
                    }
                }
            }

            if (DeliveryNoteViewModel.ShopAutoComplete != null)
            {
                await DeliveryNoteViewModel.ShopAutoComplete.SetByObject(result.result);
            }
        }
    }

    /// <summary>
    /// The header discount is stored first, then the user is asked whether to apply it to the lines
    /// (Enter confirms). A null answer counts as No. The document is saved whatever the answer.
    /// </summary>
    private async Task OnDiscountChanged(decimal? value)
    {
        DeliveryNoteViewModel.Document.DiscountPercent = value;

        var refreshItems = await DialogService.ShowYesNoMessageBox(CommonLoc.GetCommonTextWarning(), Loc.GetDeliveryNotesDeliveryNoteDiscountSetItems(), dialogOptions: opt => { opt.EnterConfirms = true; });

        if (refreshItems ?? false)
        {
            // Lines with Type "B" or "V" keep their own discount. For example, with lines of types
            // "A", "B" and "V" and a value of 10, only the "A" line gets 10.
            foreach (var item in DeliveryNoteViewModel.Document.Items.Where(f => f.Type != "B" && f.Type != "V"))
            {
                item.DiscountPercent = value;
            }
            // After the lines change, totals are recalculated, then the navigation state and the
            // item grid are refreshed.
            await DeliveryNoteViewModel!.RecalculateAllDeliveryNoteItems();
            await (DeliveryNoteViewModel.RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState?.Refresh() ?? Task.CompletedTask);
            if (DeliveryNoteViewModel.RegisterDeliveryNoteItems != null)
            {
                DeliveryNoteViewModel.RegisterDeliveryNoteItems.RecalculateData();
            }
        }


        await UpdateDeliveryNote();
    }
    /// <summary>
    /// Same flow as OnDiscountChanged, for the second header discount and each line's
    /// DiscountPercent2.
    /// </summary>
    private async Task OnDiscountChanged2(decimal? value)
    {
        DeliveryNoteViewModel.Document.DiscountPercent2 = value;

        var refreshItems = await DialogService.ShowYesNoMessageBox(CommonLoc.GetCommonTextWarning(), Loc.GetDeliveryNotesDeliveryNoteDiscountSetItems(), dialogOptions: opt => { opt.EnterConfirms = true; });

        if (refreshItems ?? false)
        {
            foreach (var item in DeliveryNoteViewModel.Document.Items.Where(f => f.Type != "B" && f.Type != "V"))
            {
                item.DiscountPercent2 = value;
            }
            await DeliveryNoteViewModel!.RecalculateAllDeliveryNoteItems();
            await (DeliveryNoteViewModel.RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState?.Refresh() ?? Task.CompletedTask);
            if (DeliveryNoteViewModel.RegisterDeliveryNoteItems != null)
            {
                DeliveryNoteViewModel.RegisterDeliveryNoteItems.RecalculateData();
            }
        }


        await UpdateDeliveryNote();
    }
    /// <summary>
    /// Same flow as OnDiscountChanged, for the third header discount and each line's
    /// DiscountPercent3.
    /// </summary>
    private async Task OnDiscountChanged3(decimal? value)
    {
        DeliveryNoteViewModel.Document.DiscountPercent3 = value;

        var refreshItems = await DialogService.ShowYesNoMessageBox(CommonLoc.GetCommonTextWarning(), Loc.GetDeliveryNotesDeliveryNoteDiscountSetItems(), dialogOptions: opt => { opt.EnterConfirms = true; });

        if (refreshItems ?? false)
        {
            foreach (var item in DeliveryNoteViewModel.Document.Items.Where(f => f.Type != "B" && f.Type != "V"))
            {
                item.DiscountPercent3 = value;
            }
            await DeliveryNoteViewModel!.RecalculateAllDeliveryNoteItems();
            await (DeliveryNoteViewModel.RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState?.Refresh() ?? Task.CompletedTask);
            if (DeliveryNoteViewModel.RegisterDeliveryNoteItems != null)
            {
                DeliveryNoteViewModel.RegisterDeliveryNoteItems.RecalculateData();
            }
        }


        await UpdateDeliveryNote();
    }

    private async Task OnPriceCalculationChanged(bool value)
    {
        // Switching between calculating from VAT and without it recalculates every line before the
        // save.
        DeliveryNoteViewModel.Document.CalculateFromVAT = value;
        await DeliveryNoteViewModel!.RecalculateAllDeliveryNoteItems();
        await UpdateDeliveryNote();
    }

    private Task OnPriceSegmentTableChanged(PriceListDto priceList)
    {
        // Stores only the price list id, so priceList must not be null.
        DeliveryNoteViewModel.Document.PriceSegmentId = priceList.Id;
        return UpdateDeliveryNote();
    }

    /// <summary>
    /// Persists the current document.
    /// </summary>
    private async Task UpdateDeliveryNote()
    {
        // Sends the whole current document in one command.
        var command = new UpdateDeliveryNoteCommand { DeliveryNote = DeliveryNoteViewModel.Document };
        await Mediator.Send(command);
    }

    public async Task OnNewClicked()
    {
        // The last-finished panel is hidden before the state change, so
        // IsLastFinishedDocumentPanelVisible is false afterwards.
        DeliveryNoteViewModel.ShowLastFinishedDocumentPanel = false;
        await DeliveryNoteViewModel.GoToState(RegisterInvoiceState.ReadyToEditDelivery, true);

        await (DeliveryNoteViewModel.RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState?.Refresh() ?? Task.CompletedTask);
        // The partner search is cleared last, after the state change and the refresh.
        await (DeliveryNoteViewModel.LegalPersonSearch?.Clear() ?? Task.CompletedTask);
    }

    public async Task OnEditClicked()
    {
        // Editing is possible only when there is a last finished document.
        if (DeliveryNoteViewModel.LastFinishedDocument != null)
        {
            var result = await DeliveryNoteViewModel.InitializeDeliveryNoteEdit(DeliveryNoteViewModel.LastFinishedDocument);
            // The panel and state change only if InitializeDeliveryNoteEdit reports success.
            // Otherwise the screen is left as it was.
            if (result)
            {
                DeliveryNoteViewModel.ShowLastFinishedDocumentPanel = false;
                await DeliveryNoteViewModel.GoToState(RegisterInvoiceState.ReadyToEditDelivery, true);

                await (DeliveryNoteViewModel.RegisterNavigationContainer?.RegisterNavigationReadyToEditDeliveryNoteState?.Refresh() ?? Task.CompletedTask);
            }
        }
    }

    public async Task Refresh()
    {
        // The flag is set first so that the StateHasChanged render passes ShouldRender.
        ShouldRerender = true;
        await InvokeAsync(StateHasChanged);
        await RefreshAnalytics();
    }

    /// <summary>
    /// Returns true once per set flag and resets it. Every other render request, including
    /// parameter updates, is skipped.
    /// </summary>
    protected override bool ShouldRender()
    {
        if (ShouldRerender)
        {
            ShouldRerender = false;
            return true;
        }
        return false;
    }
}
