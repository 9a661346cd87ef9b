/*
 * Renders a portrait screen for picking invoice items: a search box, a strip of tiles, and a
 * scrollable list with quantity buttons for each item in the selected tile or search. Each tap
 * changes only staged copies of quantities and lines, held in dictionaries keyed by item code, and
 * leaves the view model's document alone. After each change, BuildChanges compares staged
 * quantities with the document's original quantities and turns the difference into added, edited,
 * deleted and same-item exchange lines. UpdateStagedTotalAsync uses those changes to recompute a
 * running total and push it to the customer display. ConfirmChangesAsync hands the same changes to
 * the parent, while any document event from the view model discards all staging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Common.UI.Shared.Model.HTiles;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.CodeTable.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Infrastructure.Client;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Shared.Components.Register;
using miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace miteRen.Presentation.Client.Shared.Components.Invoice
{
    /// <summary>
    /// Holds staged edits until ConfirmChangesAsync is called. The cascading view model supplies
    /// the document, caches, price services and dialogs, and a semaphore keeps quantity taps from
    /// running at the same time.
    /// </summary>
    public class SelectItemsPortrait : ComponentBase, IAsyncDisposable
    {
        /// <summary>
        /// Each list row is keyed by item id, so a row keeps its state when the list is filtered or
        /// reordered. A row can hold an extra exchange line keyed "exchange-{id}", the normal item
        /// line, and a yes/no prompt for a same-item exchange.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "select-items-portrait");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "items-searchbox");
            __builder.OpenComponent<miteRen.Common.UI.Shared.Components.SearchBox>(4);
            __builder.AddComponentParameter(5, "Placeholder", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Loc.GetItemsSearchAll()));
            __builder.AddComponentParameter(6, "OnValueChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object)this, new global::System.Func<string, global::System.Threading.Tasks.Task>(this.OnSearchTextChanged))));
            __builder.AddComponentParameter(7, "OnValueConfirmed", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object)this, new global::System.Func<string, global::System.Threading.Tasks.Task>(this.OnValueConfirmed))));
            __builder.AddComponentParameter(8, "MultiLayoutSearch", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder.AddComponentParameter(9, "Class", (object)"select-items-searchbox");
            __builder.AddComponentParameter(10, "Tooltip", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Loc.GetItemsSearchAllTooltip()));
            __builder.AddComponentParameter(11, "DebounceDelay", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<int>(200));
            __builder.AddComponentParameter(12, "UseSingleDebounce", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
            __builder.AddComponentReferenceCapture(13, (__value) => {
                // Stores the search box on the view model so that other handlers here can focus
                // it, clear it or switch its layout.
                ViewModel.ItemSearch = (miteRen.Common.UI.Shared.Components.SearchBox)__value;}
            );
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\r\n    ");
            __builder.OpenComponent<miteRen.Common.UI.Shared.Components.HTiles>(15);
            __builder.AddComponentParameter(16, "Model", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<miteRen.Common.UI.Shared.Model.HTiles.HTilesViewModel>(this.HTilesModel));
            __builder.AddComponentParameter(17, "OnTileClicked", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<miteRen.Common.UI.Shared.Model.HTiles.HTileItem>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<miteRen.Common.UI.Shared.Model.HTiles.HTileItem>((object)this, new global::System.Func<miteRen.Common.UI.Shared.Model.HTiles.HTileItem, global::System.Threading.Tasks.Task>(this.OnTileClicked))));
            __builder.CloseComponent();
            __builder.AddMarkupContent(18, "\r\n    ");
            __builder.OpenElement(19, "div");
            __builder.AddAttribute(20, "class", "s-list");
            __builder.OpenElement(21, "div");
            __builder.AddAttribute(22, "class", "s-list-content");
            foreach (ItemListItemModel item in InvoiceItems)
            {
                __builder.OpenElement(23, "div");
                __builder.SetKey((object)item.Id);
                // A confirmed exchange draws a second line above the returned item, showing the
                // exchange quantity and using its own handlers.
                if (IsSameItemExchangeConfirmed(item.Id))
                {
                    __builder.OpenComponent<ItemListItem>(24);
                    __builder.AddComponentParameter(25, "Item", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<miteRen.Presentation.Client.Model.Register.ItemListItemModel>(CreateSameItemExchangeItem(item, SameItemExchangeQuantities[item.Id])));
                    __builder.AddComponentParameter(26, "Currency", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(ViewModel.Currency));
                    __builder.AddComponentParameter(27, "OnQuantityDown", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<miteRen.Presentation.Client.Model.Register.ItemListItemModel>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<miteRen.Presentation.Client.Model.Register.ItemListItemModel>((object)this, new global::System.Func<miteRen.Presentation.Client.Model.Register.ItemListItemModel, global::System.Threading.Tasks.Task>(this.OnSameItemExchangeQuantityDown))));
                    __builder.AddComponentParameter(28, "OnQuantityUp", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<miteRen.Presentation.Client.Model.Register.ItemListItemModel>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<miteRen.Presentation.Client.Model.Register.ItemListItemModel>((object)this, new global::System.Func<miteRen.Presentation.Client.Model.Register.ItemListItemModel, global::System.Threading.Tasks.Task>(this.OnSameItemExchangeQuantityUp))));
                    __builder.AddComponentParameter(29, "OnRemoveItemClicked", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<miteRen.Presentation.Client.Model.Register.ItemListItemModel>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<miteRen.Presentation.Client.Model.Register.ItemListItemModel>((object)this, new global::System.Func<miteRen.Presentation.Client.Model.Register.ItemListItemModel, global::System.Threading.Tasks.Task>(this.OnSameItemExchangeRemove))));
                    __builder.SetKey((object)GetSameItemExchangeKey(item.Id));
                    __builder.CloseComponent();
                }

                // The normal line is hidden only when the staged quantity is zero and an exchange
                // is confirmed, which leaves the exchange line alone in the row.
                if (!(item.Quantity == 0m) || !IsSameItemExchangeConfirmed(item.Id))
                {
                    __builder.OpenComponent<ItemListItem>(30);
                    __builder.AddComponentParameter(31, "Item", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<miteRen.Presentation.Client.Model.Register.ItemListItemModel>(item));
                    __builder.AddComponentParameter(32, "Currency", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(ViewModel.Currency));
                    __builder.AddComponentParameter(33, "OnQuantityDown", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<miteRen.Presentation.Client.Model.Register.ItemListItemModel>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<miteRen.Presentation.Client.Model.Register.ItemListItemModel>((object)this, new global::System.Func<miteRen.Presentation.Client.Model.Register.ItemListItemModel, global::System.Threading.Tasks.Task>(this.OnQuantityDown))));
                    __builder.AddComponentParameter(34, "OnQuantityUp", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<miteRen.Presentation.Client.Model.Register.ItemListItemModel>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<miteRen.Presentation.Client.Model.Register.ItemListItemModel>((object)this, new global::System.Func<miteRen.Presentation.Client.Model.Register.ItemListItemModel, global::System.Threading.Tasks.Task>(this.OnQuantityUp))));
                    __builder.SetKey((object)item.Id);
                    __builder.CloseComponent();
                }

                // The prompt appears only for a return (negative staged quantity) with no recorded
                // choice. Clicking either button records a choice, and that hides the prompt.
                if (item.Quantity < 0m && !SameItemExchangeSelections.ContainsKey(item.Id))
                {
                    __builder.OpenElement(35, "div");
                    __builder.AddAttribute(36, "class", "same-item-exchange");
                    __builder.AddAttribute(37, "role", "group");
                    __builder.AddAttribute(38, "aria-label", Loc.GetItemsExchangeForSameItemQuestion());
                    __builder.OpenElement(39, "span");
                    __builder.AddContent(40, Loc.GetItemsExchangeForSameItemQuestion());
                    __builder.CloseElement();
                    __builder.AddMarkupContent(41, "\r\n                            ");
                    __builder.OpenElement(42, "div");
                    __builder.AddAttribute(43, "class", "same-item-exchange-options");
                    __builder.OpenElement(44, "button");
                    __builder.AddAttribute(45, "type", "button");
                    // With no recorded choice, IsSameItemExchangeSelected returns true, so the
                    // "yes" button starts highlighted.
                    __builder.AddAttribute(46, "class", "same-item-exchange-option " + ((IsSameItemExchangeSelected(item.Id) ? "selected" : "")));
                    __builder.AddAttribute(47, "aria-label", CommonLoc.GetCommonTextYes());
                    __builder.AddAttribute(48, "aria-pressed", IsSameItemExchangeSelected(item.Id));
                    __builder.AddAttribute(49, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new global::System.Func<global::System.Threading.Tasks.Task>((() => {
                        return SetSameItemExchange(item.Id, true); }
                    ))));
                    __builder.AddMarkupContent(50, "<span class=\"raldarex-img-check-mark\" aria-hidden=\"true\"></span>");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(51, "\r\n                                ");
                    __builder.OpenElement(52, "button");
                    __builder.AddAttribute(53, "type", "button");
                    __builder.AddAttribute(54, "class", "same-item-exchange-option " + ((IsSameItemExchangeSelected(item.Id) ? "" : "selected")));
                    __builder.AddAttribute(55, "aria-label", CommonLoc.GetCommonTextNo());
                    __builder.AddAttribute(56, "aria-pressed", !IsSameItemExchangeSelected(item.Id));
                    __builder.AddAttribute(57, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, new global::System.Func<global::System.Threading.Tasks.Task>((() => {
                        return SetSameItemExchange(item.Id, false); }
                    ))));
                    __builder.AddMarkupContent(58, "<span class=\"raldarex-img-close\" aria-hidden=\"true\"></span>");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }

                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(59, "\r\n\r\n\r\n");
            __builder.AddMarkupContent(60, "<style>\r\n    .portrait-layout .portrait-content {\r\n        overflow: hidden;\r\n    }\r\n\r\n    .portrait-layout .portrait-content > .mainContainer {\r\n        width: 100%;\r\n        height: 100%;\r\n        min-height: 0;\r\n        overflow: hidden;\r\n    }\r\n\r\n    .select-items-portrait {\r\n        height: 100%;\r\n        min-height: 0;\r\n        display: flex;\r\n        flex-direction: column;\r\n        overflow: hidden;\r\n    }\r\n\r\n    .items-searchbox {\r\n        flex: 0 0 auto;\r\n        padding-left: 16px;\r\n        padding-right: 16px;\r\n        padding-bottom: 16px;\r\n    }\r\n\r\n    .select-items-searchbox {\r\n        width: 100%;\r\n    }\r\n\r\n    .select-items-portrait > .tileHScrollWrapper {\r\n        flex: 0 0 auto;\r\n    }\r\n\r\n    .select-items-portrait > .s-list {\r\n        flex: 1 1 auto;\r\n        min-height: 0;\r\n        overflow: hidden;\r\n    }\r\n\r\n    .select-items-portrait .s-list-content {\r\n        height: 100%;\r\n        overflow-x: hidden;\r\n        overflow-y: auto;\r\n        overscroll-behavior: contain;\r\n        scrollbar-width: none;\r\n        -webkit-overflow-scrolling: touch;\r\n    }\r\n\r\n    .select-items-portrait .s-list-content::-webkit-scrollbar {\r\n        display: none;\r\n    }\r\n\r\n    .select-items-portrait .s-list .item-list-item.item-negative {\r\n        background-color: #D82C2512;\r\n    }\r\n\r\n    .select-items-portrait .same-item-exchange {\r\n        min-height: 40px;\r\n        padding: 6px 16px;\r\n        display: flex;\r\n        align-items: center;\r\n        justify-content: space-between;\r\n        gap: 12px;\r\n        color: #808080;\r\n        background-color: #f5f5f5;\r\n        border-bottom: 1px solid #e6e6e6;\r\n        border-radius: 0 0 10px 10px;\r\n        font-size: 14px;\r\n    }\r\n\r\n    .select-items-portrait .same-item-exchange-options {\r\n        display: flex;\r\n        align-items: center;\r\n        gap: 10px;\r\n        flex: 0 0 auto;\r\n    }\r\n\r\n    .select-items-portrait .same-item-exchange-option {\r\n        width: 26px;\r\n        height: 26px;\r\n        padding: 0;\r\n        display: inline-flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        border: 0;\r\n        border-radius: 50%;\r\n        color: #fff;\r\n        background-color: #aaa;\r\n        cursor: pointer;\r\n    }\r\n\r\n    .select-items-portrait .same-item-exchange-option.selected {\r\n        background-color: #a0b82e;\r\n    }\r\n\r\n    .select-items-portrait .same-item-exchange-option:focus-visible {\r\n        outline: 2px solid #005e96;\r\n        outline-offset: 2px;\r\n    }\r\n\r\n    .select-items-portrait .item-list-item-context-menu .s-context-menu-button-trigger {\r\n        background-color: transparent !important;\r\n        border: none;\r\n    }\r\n\r\n    .select-items-portrait .item-list-item-context-menu .s-context-menu-button-trigger:hover {\r\n        background-color: #00000012 !important;\r\n    }\r\n</style>");
        }
        [CascadingParameter]
        public RegisterInvoiceViewModel? ViewModel { get; set; }

        [Inject]
        private IJSRuntime JS { get; set; } = null!;

        [Inject]
        private IPricelistService PricelistService { get; set; } = null!;

        [Inject]
        private GeneratedLocalization.miteRen.Common.Localization.CommonLocalizer CommonLoc { get; set; } = null!;

        [Inject]
        private GeneratedLocalization.miteRen.Infrastructure.Client.ClientLocalizer Loc { get; set; } = null!;

        public HTilesViewModel HTilesModel { get; set; } = new HTilesViewModel();

        private HTileItem? SelectedTileItem { get; set; }

        /// <summary>
        /// The view model whose events are attached, so OnParametersSet can detach from the old
        /// instance when the cascading value changes.
        /// </summary>
        private RegisterInvoiceViewModel? SubscribedViewModel { get; set; }

        /// <summary>
        /// Rows for the current tile or search. They are rebuilt by RefreshInvoiceItems and never
        /// edited in place.
        /// </summary>
        private List<ItemListItemModel> InvoiceItems { get; set; } = new List<ItemListItemModel>();

        /// <summary>
        /// Per item code, the sum of quantities over the document's lines when staging was last
        /// reset. It is the baseline that BuildChanges compares against.
        /// </summary>
        private Dictionary<string, decimal> OriginalQuantities { get; set; } = new Dictionary<string, decimal>();

        /// <summary>
        /// Per item code, the total quantity as staged now, including quantities from
        /// StagedAddedItems. Entries for codes that are in the document stay even at zero, so a
        /// deletion can be detected.
        /// </summary>
        private Dictionary<string, decimal> StagedQuantities { get; set; } = new Dictionary<string, decimal>();

        /// <summary>
        /// Mapped copies of the document lines grouped by item code. They are used for edits,
        /// deletions and the customer display.
        /// </summary>
        private Dictionary<string, List<RegisterInvoiceItem>> OriginalItemsByItemCode { get; set; } =
            new Dictionary<string, List<RegisterInvoiceItem>>();

        /// <summary>
        /// Item DTOs kept for staged codes, a fallback when CreateStagedInvoiceItem cannot find the
        /// code in the cache map.
        /// </summary>
        private Dictionary<string, ItemDto> StagedItemsByItemCode { get; set; } = new Dictionary<string, ItemDto>();

        /// <summary>
        /// Per item code, the user's yes/no answer to the same-item exchange prompt. No entry means
        /// the question is still open.
        /// </summary>
        private Dictionary<string, bool> SameItemExchangeSelections { get; set; } = new Dictionary<string, bool>();

        /// <summary>
        /// Per item code, the positive quantity to give back as an exchange. It is only present
        /// while "yes" is selected.
        /// </summary>
        private Dictionary<string, decimal> SameItemExchangeQuantities { get; set; } = new Dictionary<string, decimal>();

        /// <summary>
        /// Full new invoice lines created by quantity-up or barcode scans, with their prices,
        /// discounts, serial and batch details. They are kept in order so that quantity-down can
        /// undo the most recent one first.
        /// </summary>
        private List<RegisterInvoiceItem> StagedAddedItems { get; set; } = new List<RegisterInvoiceItem>();

        /// <summary>
        /// Single permit, so an up or down tap waits until the previous one, including any dialog
        /// it opened, has finished staging.
        /// </summary>
        private SemaphoreSlim ItemSelectionSemaphore { get; } = new SemaphoreSlim(1);

        /// <summary>
        /// The document summary plus the value of all staged changes, read by the parent after
        /// OnStagedTotalChanged fires.
        /// </summary>
        public decimal StagedTotal { get; private set; }

        [Parameter]
        public EventCallback<SelectItemsPortraitChanges> OnConfirm { get; set; }

        [Parameter]
        public EventCallback OnStagedTotalChanged { get; set; }

        /// <summary>
        /// Rebinds only when a different view model instance arrives. That detaches the old events,
        /// attaches to the new ones and resets all staging, so re-renders with the same instance
        /// keep staged edits.
        /// </summary>
        protected override void OnParametersSet()
        {
            if (!ReferenceEquals(SubscribedViewModel, ViewModel))
            {
                Unsubscribe();
                SubscribedViewModel = ViewModel;
                Subscribe();
                InitializeHTiles();
            }
        }

        /// <summary>
        /// Runs its work after the first render, because the search box reference exists only after
        /// rendering.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);

            if (firstRender && ViewModel.ItemSearch != null)
            {
                // Set Portrait active layout
                await ViewModel.ItemSearch.SwitchLayoutAsync(2);
            }

            // Shows the unchanged document on the customer display and tells the parent that the
            // initial total is ready.
            if (firstRender)
            {
                await ShowCustomerDisplayAsync(new SelectItemsPortraitChanges());
                await OnStagedTotalChanged.InvokeAsync();
            }
        }

        /// <summary>
        /// Does nothing without a view model. Otherwise it falls back to an empty tile schema when
        /// the cache has none, takes the tile model's default selection, and then rebuilds the
        /// staging and the list from the document.
        /// </summary>
        private void InitializeHTiles()
        {
            if (ViewModel == null)
            {
                return;
            }

            HTilesModel.Initialize(ViewModel.CodeTableCacheService.TileSchema ?? new miteRen.Common.Models.TileSchemas.TileSchemaDefinition());
            SelectedTileItem = HTilesModel.SelectedItem;
            ResetStagedItems();
            RefreshInvoiceItems();
        }

        /// <summary>
        /// Changing the tile only changes which items are listed, and staged quantities carry over
        /// to the new list.
        /// </summary>
        protected Task OnTileClicked(HTileItem tileitem)
        {
            SelectedTileItem = tileitem;
            RefreshInvoiceItems();

            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// If GridTilesModel is null, the text is ignored and only a re-render happens. A null text
        /// is stored as an empty query.
        /// </summary>
        private Task OnSearchTextChanged(string searchText)
        {
            if (ViewModel?.GridTilesModel != null)
            {
                ViewModel.GridTilesModel.SearchQuery = searchText ?? string.Empty;
                RefreshInvoiceItems();
            }

            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// A barcode adds an item only when the lookup returns exactly one match. No match or
        /// several matches leave the staging unchanged, and focus is still removed afterwards.
        /// </summary>
        private async Task OnValueConfirmed(string value)
        {
            if (ViewModel == null)
            {
                return;
            }

            var items = await ViewModel.GetItemsByEAN(value);

            if (items is { Count: 1 })
            {
                var itemToAdd = ViewModel.CodeTableCacheService.Items.FirstOrDefault(w => w.Id == items.First().ItemCode);

                if (itemToAdd is not null)
                {
                    // Passes true for showDetailsDialog but leaves promptForSelectionEntry false,
                    // so scanned items skip the price/discount selection prompt and get only the
                    // serial, price or batch dialog.
                    var added = await StageItemIncrease(itemToAdd, true);

                    await (ViewModel.ItemSearch?.SetFocus() ?? Task.CompletedTask);
                    await (ViewModel.ItemSearch?.ClearValue() ?? Task.CompletedTask);
                    RefreshInvoiceItems();

                    // The total and display are updated only when staging succeeded, so a
                    // cancelled dialog changes nothing.
                    if (added)
                    {
                        await UpdateStagedTotalAsync(itemToAdd.Id);
                    }

                    await InvokeAsync(StateHasChanged);
                }
            }

            // Runs without being awaited, so the handler does not wait for the JavaScript call.
            TaskHelper.ExecuteTask(async cancellationToken =>
            {
                await JS.InvokeVoidAsync("removeFocus");
            });
        }

        /// <summary>
        /// Looks up the item, clears the search text, then stages one more unit, which may open the
        /// selection and details dialogs. The semaphore makes a second tap wait until this whole
        /// sequence has finished.
        /// </summary>
        private async Task OnQuantityUp(ItemListItemModel item)
        {
            await ItemSelectionSemaphore.WaitAsync();

            try
            {
                if (TryGetItem(item.Id, out var itemToAdd) && itemToAdd is not null)
                {
                    await (ViewModel.ItemSearch?.SetValueAsync(string.Empty) ?? Task.CompletedTask);

                    if (await StageItemIncrease(itemToAdd, true, true))
                    {
                        RefreshInvoiceItems();
                        await UpdateStagedTotalAsync(itemToAdd.Id);
                    }
                }
            }
            finally
            {
                ItemSelectionSemaphore.Release();
            }

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Undoes the latest added line for this item if there is one. Otherwise it lowers the
        /// staged quantity by one, which can go below zero and stage a return. For example, with an
        /// original of 3 and two added lines, three taps remove both added lines and then stage 2,
        /// which BuildChanges reports as an edit.
        /// </summary>
        private async Task OnQuantityDown(ItemListItemModel item)
        {
            await ItemSelectionSemaphore.WaitAsync();

            try
            {
                if (!RemoveLastStagedAddedItem(item.Id))
                {
                    StageQuantityChange(item.Id, -1m);
                }

                RefreshInvoiceItems();
                await UpdateStagedTotalAsync();
            }
            finally
            {
                ItemSelectionSemaphore.Release();
            }

            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Returns false when there is no view model or the code is not in the cache map.
        /// </summary>
        private bool TryGetItem(string itemId, out ItemDto? item)
        {
            item = null;

            return ViewModel?.CodeTableCacheService.ItemsMap.TryGetValue(itemId, out item) == true;
        }

        /// <summary>
        /// Remembers the DTO before changing the quantity, so later line creation still has item
        /// data for this code.
        /// </summary>
        private void StageQuantityChange(ItemDto item, decimal delta)
        {
            StagedItemsByItemCode[item.Id] = item;
            StageQuantityChange(item.Id, delta);
        }

        /// <summary>
        /// Returns true when something was staged. When the staged quantity is negative, a tap only
        /// moves the return back toward zero (for example -2 to -1) without creating a line.
        /// Otherwise it builds a full line numbered after the document's lines and the lines
        /// already added, runs the optional dialogs, and adds the line's quantity to the staged
        /// total.
        /// </summary>
        private async Task<bool> StageItemIncrease(ItemDto item, bool showDetailsDialog, bool promptForSelectionEntry = false)
        {
            if (GetStagedQuantity(item.Id) < 0)
            {
                StageQuantityChange(item, 1m);

                return true;
            }

            var stagedItem = CreateStagedInvoiceItem(item.Id, 1m, ViewModel.Document.Items.Count + StagedAddedItems.Count + 1);
            // The price/discount prompt runs only when the caller asks for it, the view model has
            // it turned on, and the item is not a voucher.
            var selectionEntryShown = promptForSelectionEntry && ViewModel.PromptForItemSelectionDetails &&
                item.VoucherType == VoucherType.None;

            if (selectionEntryShown)
            {
                var legalPerson = ((DocumentHeadDto?)ViewModel.Document)?.ToLegalPersonDto();
                var commonParameters = ViewModel.ParameterLoader.CommonParameters;
                // Asks for the price and discount under the same pricelist and customer rules as
                // the invoice, so the prompt opens with the price and discount the line would
                // otherwise receive.
                var price = PricelistService.GetPricesAndDiscounts(new GetPriceAndDiscountInfoQuery
                {
                    Items = [new ItemInfo { ItemCode = item.Id, Quantity = 1 }],
                    LegalPersonId = legalPerson?.Id,
                    GroupDiscount = legalPerson?.GroupDiscount,
                    DefaultPricelistId = ViewModel.PosContext.CurrentPosDevice?.DefaultPriceSegment ?? string.Empty,
                    ForcedPricelistId = ViewModel.Document?.PriceSegmentId ?? string.Empty,
                    EnableLoyaltyCardPriceList = legalPerson?.LoyalityCardValid ?? false,
                    DiscountMode = ViewModel.DiscountMode,
                    PreferDiscountsFromCodeTable = commonParameters?.DiscountFromCodeTable == true &&
                        commonParameters.LegalPersonDiscountMode != (int)LegalPersonDiscountMode.OfferDiscount
                }).FirstOrDefault();

                if (price is not null)
                {
                    stagedItem.ItemPrice = price.SellingPrice ?? stagedItem.ItemPrice;
                    stagedItem.DiscountPercent = price.Discount ?? stagedItem.DiscountPercent;
                }

                var originalPrice = stagedItem.ItemPrice;
                var originalDiscount = stagedItem.DiscountPercent;
                var entry = await ViewModel.PromptForItemSelectionEntry(item, originalPrice, originalDiscount);

                // A null entry means the prompt was cancelled, so nothing is staged.
                if (entry is null)
                {
                    return false;
                }

                stagedItem.Quantity = entry.Quantity;
                stagedItem.ItemPrice = entry.Price;
                stagedItem.DiscountPercent = entry.Discount;

                // A source is marked as manually entered only when the user changed that value, so
                // accepting the suggested price keeps its pricelist source.
                if (entry.Price != originalPrice)
                {
                    stagedItem.ItemPriceSource = (int)miteRen.Common.DTOs.Document.Invoice.ItemPriceSourceEnum.ManuallyEntered;
                }

                if (entry.Discount != originalDiscount)
                {
                    stagedItem.ItemDiscountSource = (int)miteRen.Common.DTOs.Document.Invoice.ItemPriceSourceEnum.ManuallyEntered;
                }

                RecalculateStagedItem(stagedItem);
            }

            // A cancelled details dialog also discards the whole line.
            if (showDetailsDialog && !await EnterStagedItemDetails(item, stagedItem, selectionEntryShown))
            {
                return false;
            }

            StagedAddedItems.Add(stagedItem);
            // Uses the entered quantity, so one tap can stage more than one unit when the
            // selection prompt changed it.
            StageQuantityChange(item, stagedItem.Quantity.GetValueOrDefault());

            return true;
        }

        /// <summary>
        /// Returns true without a dialog for vouchers and when no detail is needed. It returns
        /// false only when the dialog is cancelled.
        /// </summary>
        private async Task<bool> EnterStagedItemDetails(ItemDto item, RegisterInvoiceItem stagedItem, bool priceAlreadyEntered = false)
        {
            if (item.VoucherType != VoucherType.None)
            {
                return true;
            }

            var commonParameters = ViewModel.ParameterLoader.CommonParameters;
            var promptForSerial = (commonParameters?.SerialNumbersModule ?? false) &&
                item.SerialNumberMode == SerialNumberMode.Mandatory;
            // The price is asked for only when the staged price is zero, was not already entered
            // in the selection prompt, and the item is either not compound or the compound item
            // mode is 0 (the same rule as the register view model's price prompt).
            var promptForPrice = !priceAlreadyEntered &&
                stagedItem.ItemPrice.GetValueOrDefault() == 0 &&
                (item.CompoundAmount == 0 ||
                    ViewModel.ParameterLoader.CompoundItemMode == CompoundItemMode.Standard);
            // A batch number is asked for only when batches are enabled and the item's mode is one
            // of the two search modes.
            var promptForBatchNumber = (commonParameters?.EnableBatch ?? false) &&
                (item.BatchNumberMode == BatchNumberMode.EnterAndSearch ||
                    item.BatchNumberMode == BatchNumberMode.SearchLowestDateExpiration);

            if (!promptForSerial && !promptForPrice && !promptForBatchNumber)
            {
                return true;
            }

            var details = await ViewModel.PromptForPortraitItemDetails(
                item,
                stagedItem.SerialNumber,
                stagedItem.ItemPrice,
                stagedItem.BatchNumber,
                promptForSerial,
                promptForPrice,
                promptForBatchNumber);

            if (details is null)
            {
                return false;
            }

            // Serial and batch numbers are always copied from the dialog, but the price is applied
            // only when it was asked for, so a zero price that was not prompted stays as it was.
            stagedItem.SerialNumber = details.SerialNumber;
            stagedItem.BatchNumber = details.BatchNumber;

            if (promptForPrice)
            {
                stagedItem.ItemPrice = details.Price;
                stagedItem.ItemPriceSource = (int)miteRen.Common.DTOs.Document.Invoice.ItemPriceSourceEnum.ManuallyEntered;
                RecalculateStagedItem(stagedItem);
            }

            return true;
        }

        /// <summary>
        /// Removes the newest added line for the code, so undo runs in reverse order of adding, and
        /// lowers the staged quantity by that line's quantity.
        /// </summary>
        private bool RemoveLastStagedAddedItem(string itemId)
        {
            var item = StagedAddedItems.LastOrDefault(item => item.ItemCode == itemId);

            if (item is null)
            {
                return false;
            }

            StagedAddedItems.Remove(item);
            StageQuantityChange(itemId, -(item.Quantity ?? 0));

            return true;
        }

        /// <summary>
        /// Once the quantity stops being a return, any unconfirmed exchange choice is cleared, so
        /// the prompt reappears on the next return. A confirmed exchange survives. Codes that are
        /// not in the document are dropped entirely at zero, while document codes keep a zero entry
        /// that stands for deletion.
        /// </summary>
        private void StageQuantityChange(string itemId, decimal delta)
        {
            var stagedQuantity = GetStagedQuantity(itemId) + delta;

            if (stagedQuantity >= 0 && !IsSameItemExchangeConfirmed(itemId))
            {
                SameItemExchangeSelections.Remove(itemId);
                SameItemExchangeQuantities.Remove(itemId);
            }

            if (stagedQuantity == 0 && !OriginalQuantities.ContainsKey(itemId))
            {
                StagedQuantities.Remove(itemId);
                StagedItemsByItemCode.Remove(itemId);
            }
            else
            {
                StagedQuantities[itemId] = stagedQuantity;
            }
        }

        private decimal GetStagedQuantity(string itemId)
        {
            return StagedQuantities.TryGetValue(itemId, out var quantity) ? quantity : 0m;
        }

        /// <summary>
        /// The rows come from the grid tile model filtered by the selected tile and search. Codes
        /// missing from the cache map are skipped, and duplicates are removed. Staged codes outside
        /// the current tile or search are not listed, but they stay staged.
        /// </summary>
        private void RefreshInvoiceItems()
        {
            if (ViewModel == null || SelectedTileItem == null)
            {
                InvoiceItems = new List<ItemListItemModel>();
                return;
            }

            ViewModel.GridTilesModel.PricelistService = PricelistService;
            ViewModel.GridTilesModel.Initialize(
                ViewModel,
                SelectedTileItem.Id,
                ViewModel.Document?.PriceSegmentId ?? string.Empty,
                ((DocumentHeadDto?)ViewModel.Document)?.ToLegalPersonDto());

            var items = ViewModel.GridTilesModel.ItemsToShow
                .Where(groupItem => groupItem?.Item != null)
                .Select(groupItem => groupItem.Item.Id ?? string.Empty)
                .Distinct()
                .Select(itemId => ViewModel.CodeTableCacheService.ItemsMap.TryGetValue(itemId, out var item)
                    ? item
                    : null)
                .OfType<ItemDto>()
                .ToList();
            // Prices come from the pricelist where available and from the item's own price
            // otherwise, while quantities are the staged ones, with 0 for unstaged items.
            var prices = GetPrices(items);
            var quantities = GetQuantities();

            InvoiceItems = items.Select(item => new ItemListItemModel
            {
                Id = item.Id,
                Name = item.Name,
                MeasurementUnit = item.MeasurementUnit,
                Price = prices.TryGetValue(item.Id, out var price) ? price : item.Price,
                Quantity = quantities.TryGetValue(item.Id, out var quantity) ? quantity : 0m
            }).ToList();
        }

        /// <summary>
        /// Skips the pricelist call for an empty list. Several results for the same code are
        /// reduced to the first one's selling price, which may be null.
        /// </summary>
        private Dictionary<string, decimal?> GetPrices(List<ItemDto> items)
        {
            if (items.Count == 0)
            {
                return new Dictionary<string, decimal?>();
            }

            var legalPerson = ((DocumentHeadDto?)ViewModel.Document)?.ToLegalPersonDto();
            var priceInfo = PricelistService.GetPrices(new GetPriceInfoQuery
            {
                Items = items.Select(item => new ItemInfo { ItemCode = item.Id, Quantity = 1 }).ToList(),
                LegalPersonId = legalPerson?.Id,
                DefaultPricelistId = ViewModel.PosContext.CurrentPosDevice?.DefaultPriceSegment ?? string.Empty,
                ForcedPricelistId = ViewModel.Document?.PriceSegmentId ?? string.Empty,
                EnableLoyaltyCardPriceList = legalPerson?.LoyalityCardValid ?? false
            });

            return priceInfo
                .GroupBy(price => price.Key.Item1)
                .ToDictionary(group => group.Key, group => group.First().Value.SellingPrice);
        }

        /// <summary>
        /// Returns a copy, so rows built from it do not share the staging dictionary.
        /// </summary>
        private Dictionary<string, decimal> GetQuantities()
        {
            return new Dictionary<string, decimal>(StagedQuantities);
        }

        /// <summary>
        /// Counts a missing choice as "yes", which sets the initial highlight of the prompt
        /// buttons.
        /// </summary>
        private bool IsSameItemExchangeSelected(string itemId)
        {
            return !SameItemExchangeSelections.TryGetValue(itemId, out var selected) || selected;
        }

        /// <summary>
        /// Confirmed means "yes" is stored and a positive exchange quantity exists. "Yes" with no
        /// or zero quantity does not count.
        /// </summary>
        private bool IsSameItemExchangeConfirmed(string itemId)
        {
            return SameItemExchangeSelections.TryGetValue(itemId, out var selected) && selected &&
                SameItemExchangeQuantities.TryGetValue(itemId, out var quantity) && quantity > 0m;
        }

        private static string GetSameItemExchangeKey(string itemId)
        {
            return $"exchange-{itemId}";
        }

        /// <summary>
        /// Builds the display row for the exchange line from the returned item's row, changing only
        /// the quantity.
        /// </summary>
        private static ItemListItemModel CreateSameItemExchangeItem(ItemListItemModel returnedItem, decimal quantity)
        {
            return new ItemListItemModel
            {
                Id = returnedItem.Id,
                Name = returnedItem.Name,
                MeasurementUnit = returnedItem.MeasurementUnit,
                Price = returnedItem.Price,
                Quantity = quantity
            };
        }

        /// <summary>
        /// Choosing "yes" starts the exchange at the size of the return, for example a staged -2
        /// gives 2. Only "yes" passes the item code on, so the customer display can treat it as
        /// newly added.
        /// </summary>
        private async Task SetSameItemExchange(string itemId, bool selected)
        {
            SameItemExchangeSelections[itemId] = selected;

            if (selected)
            {
                SameItemExchangeQuantities[itemId] = -GetStagedQuantity(itemId);
            }
            else
            {
                SameItemExchangeQuantities.Remove(itemId);
            }

            await UpdateStagedTotalAsync(selected ? itemId : null);
        }

        private Task OnSameItemExchangeQuantityDown(ItemListItemModel item)
        {
            return ChangeSameItemExchangeQuantity(item.Id, -1m);
        }

        private Task OnSameItemExchangeQuantityUp(ItemListItemModel item)
        {
            return ChangeSameItemExchangeQuantity(item.Id, 1m);
        }

        /// <summary>
        /// Ignores codes without an exchange quantity. Reaching zero, for example 1 with a delta of
        /// -1, removes the exchange and its choice, so the prompt shows again while the return
        /// remains.
        /// </summary>
        private async Task ChangeSameItemExchangeQuantity(string itemId, decimal delta)
        {
            if (!SameItemExchangeQuantities.TryGetValue(itemId, out var quantity))
            {
                return;
            }

            quantity += delta;

            if (quantity <= 0)
            {
                RemoveSameItemExchange(itemId);
            }
            else
            {
                SameItemExchangeQuantities[itemId] = quantity;
            }

            await UpdateStagedTotalAsync(delta > 0 ? itemId : null);
        }

        private async Task OnSameItemExchangeRemove(ItemListItemModel item)
        {
            RemoveSameItemExchange(item.Id);
            await UpdateStagedTotalAsync();
        }

        /// <summary>
        /// Clears both the choice and the quantity, so the item goes back to an open prompt.
        /// </summary>
        private void RemoveSameItemExchange(string itemId)
        {
            SameItemExchangeSelections.Remove(itemId);
            SameItemExchangeQuantities.Remove(itemId);
        }

        /// <summary>
        /// The total is the document summary, plus the added and exchange lines, plus each edit's
        /// new value minus its original lines, minus the deleted lines. For example, a summary of
        /// 100 with an added line worth 10 and a deleted line worth 25 gives 85. The item code is
        /// passed on only for the customer display.
        /// </summary>
        private async Task UpdateStagedTotalAsync(string? addedItemCode = null)
        {
            var changes = BuildChanges();

            StagedTotal = ViewModel.GetInvoiceSummary() +
                changes.AddedItems.Sum(item => item.Value ?? 0m) +
                changes.ExchangeItems.Sum(item => item.Value ?? 0m) +
                changes.EditedItems.Sum(item => (item.EditedItem.Value ?? 0m) -
                    item.OriginalItems.Sum(original => original.Value ?? 0m)) -
                changes.DeletedItems.Sum(item => item.Value ?? 0m);
            await ShowCustomerDisplayAsync(changes, addedItemCode);
            await OnStagedTotalChanged.InvokeAsync();
        }

        /// <summary>
        /// The display always gets the original document lines together with the current staged
        /// changes and total.
        /// </summary>
        private Task ShowCustomerDisplayAsync(SelectItemsPortraitChanges changes, string? addedItemCode = null)
        {
            return Services.CustomerDisplay.PortraitSelectionPosDisplay.ShowAsync(
                ViewModel.DisplayService,
                OriginalItemsByItemCode.Values.SelectMany(items => items),
                changes,
                StagedTotal,
                addedItemCode);
        }

        /// <summary>
        /// Calls OnConfirm only when a handler is attached, and returns the changes in either case.
        /// It does not reset the staging.
        /// </summary>
        public async Task<SelectItemsPortraitChanges> ConfirmChangesAsync()
        {
            var changes = BuildChanges();

            if (OnConfirm.HasDelegate)
            {
                await OnConfirm.InvokeAsync(changes);
            }

            return changes;
        }

        /// <summary>
        /// Each staged added line is copied and renumbered after the document's lines. For example,
        /// with 4 lines in the document, the added lines become 5 and 6.
        /// </summary>
        private SelectItemsPortraitChanges BuildChanges()
        {
            var changes = new SelectItemsPortraitChanges
            {
                AddedItems = StagedAddedItems.Select(CloneInvoiceItem).ToList()
            };

            for (var index = 0; index < changes.AddedItems.Count; index++)
            {
                changes.AddedItems[index].ConsecutiveNr = ViewModel.Document.Items.Count + index + 1;
            }

            // Codes are sorted so the change lists come out in a stable order. For each code,
            // delta is the staged quantity minus the part from added lines, which is what remains
            // for the document's own lines.
            foreach (var itemCode in OriginalQuantities.Keys
                .Union(StagedQuantities.Keys)
                .Distinct()
                .OrderBy(itemCode => itemCode)
                .ToList())
            {
                var originalQuantity = OriginalQuantities.TryGetValue(itemCode, out var orig) ? orig : 0m;
                var stagedQuantity = StagedQuantities.TryGetValue(itemCode, out var stag) ? stag : 0m;
                var addedQuantity = StagedAddedItems.Where(item => item.ItemCode == itemCode)
                    .Sum(item => item.Quantity ?? 0m);
                var delta = stagedQuantity - addedQuantity;

                // The document's lines for this code are unchanged, for example an original of 3
                // plus two added units, which gives staged 5 minus added 2 equals 3.
                if (delta == originalQuantity)
                {
                    continue;
                }

                // Codes that were not in the document get a plain new line for the remaining
                // quantity, which can be negative for a return. The line is numbered after all
                // lines added so far.
                if (originalQuantity == 0 && !OriginalItemsByItemCode.ContainsKey(itemCode))
                {
                    changes.AddedItems.Add(CreateStagedInvoiceItem(itemCode, delta,
                        ViewModel.Document.Items.Count + changes.AddedItems.Count + 1));
                }
                else if (delta == 0)
                {
                    changes.DeletedItems.AddRange(GetOriginalItems(itemCode));
                }
                else
                {
                    // A remaining quantity that differs from the original becomes one edit,
                    // carrying all original lines and a single line with the new quantity.
                    changes.EditedItems.Add(new SelectItemsPortraitEditedItem
                    {
                        ItemCode = itemCode,
                        OriginalItems = GetOriginalItems(itemCode),
                        EditedItem = CreateEditedInvoiceItem(itemCode, delta),
                        OriginalQuantity = originalQuantity,
                        Quantity = delta
                    });
                }
            }

            // Only confirmed exchanges with a positive quantity become new lines, numbered after
            // both the added lines and the earlier exchange lines.
            foreach (var (itemCode, quantity) in SameItemExchangeQuantities)
            {
                if (quantity > 0 && IsSameItemExchangeConfirmed(itemCode))
                {
                    changes.ExchangeItems.Add(CreateStagedInvoiceItem(itemCode, quantity,
                        ViewModel.Document.Items.Count + changes.AddedItems.Count + changes.ExchangeItems.Count + 1));
                }
            }

            return changes;
        }

        /// <summary>
        /// Rebuilds all staging from the current document and discards every staged edit, exchange
        /// and added line. Lines without an item code are ignored, and the staged total falls back
        /// to the document summary, or 0 without a view model.
        /// </summary>
        private void ResetStagedItems()
        {
            OriginalItemsByItemCode = ViewModel?.Document?.Items
                .Where(item => !string.IsNullOrEmpty(item.ItemCode))
                .GroupBy(item => item.ItemCode)
                .ToDictionary(group => group.Key, group => group.Select(CloneInvoiceItem).ToList())
                ?? new Dictionary<string, List<RegisterInvoiceItem>>();

            OriginalQuantities = OriginalItemsByItemCode.ToDictionary(
                pair => pair.Key,
                pair => pair.Value.Sum(item => item.Quantity ?? 0m));
            StagedQuantities = new Dictionary<string, decimal>(OriginalQuantities);
            StagedItemsByItemCode = new Dictionary<string, ItemDto>();
            SameItemExchangeSelections = new Dictionary<string, bool>();
            SameItemExchangeQuantities = new Dictionary<string, decimal>();
            StagedAddedItems = new List<RegisterInvoiceItem>();
            StagedTotal = ViewModel?.GetInvoiceSummary() ?? 0m;

            // Keeps DTOs for the document's codes, so lines can still be built for them if the
            // cache lookup later fails.
            foreach (var itemCode in OriginalQuantities.Keys)
            {
                if (TryGetItem(itemCode, out var item) && item is not null)
                {
                    StagedItemsByItemCode[itemCode] = item;
                }
            }
        }

        private List<RegisterInvoiceItem> GetOriginalItems(string itemCode)
        {
            // Returns mapped copies, so changes made to the returned lines do not touch the stored
            // originals.
            return OriginalItemsByItemCode.TryGetValue(itemCode, out var items)
                ? items.Select(CloneInvoiceItem).ToList()
                : [];
        }

        /// <summary>
        /// Takes the first original line as a template, which keeps its price and discount
        /// settings, and sets the combined new quantity on it. Without original lines it builds a
        /// fresh line numbered after the document's lines.
        /// </summary>
        private RegisterInvoiceItem CreateEditedInvoiceItem(string itemCode, decimal quantity)
        {
            if (OriginalItemsByItemCode.TryGetValue(itemCode, out var originalItems) && originalItems.Count > 0)
            {
                var item = CloneInvoiceItem(originalItems.First());
                item.Quantity = quantity;
                RecalculateStagedItem(item);
                return item;
            }

            return CreateStagedInvoiceItem(itemCode, quantity, ViewModel.Document.Items.Count + 1);
        }

        /// <summary>
        /// Looks in the cache map first and then in the remembered DTOs. With neither, it returns a
        /// bare line holding only the code, quantity and number.
        /// </summary>
        private RegisterInvoiceItem CreateStagedInvoiceItem(string itemCode, decimal quantity, int consecutiveNumber)
        {
            if (!TryGetItem(itemCode, out var item))
            {
                StagedItemsByItemCode.TryGetValue(itemCode, out item);
            }

            if (item is null)
            {
                return new RegisterInvoiceItem
                {
                    ItemCode = itemCode,
                    Quantity = quantity,
                    ConsecutiveNr = consecutiveNumber
                };
            }

            // The price comes from the pricelist, else from the item's price, else 0, and the line
            // is always marked as priced from the pricelist.
            var price = GetPrices([item]).TryGetValue(item.Id, out var itemPrice)
                ? itemPrice
                : item.Price;
            var stagedItem = ViewModel.Mapper.Map<RegisterInvoiceItem>(item);

            stagedItem.Id = GuidHelper.GetUUID();
            stagedItem.Quantity = quantity;
            stagedItem.InvoiceId = ViewModel.Document?.Id;
            stagedItem.ItemPrice = price ?? 0;
            stagedItem.ItemPriceSource = (int)miteRen.Common.DTOs.Document.Invoice.ItemPriceSourceEnum.FromPricelist;
            stagedItem.ItemDiscountSource = (int)item.ItemDiscountSource;
            stagedItem.DiscountPercent = item.DiscountPercent;
            stagedItem.VATRate = ViewModel.GetVatRate(item.VATRateId, null) ?? 0;
            stagedItem.ConsecutiveNr = consecutiveNumber;

            RecalculateStagedItem(stagedItem);

            return stagedItem;
        }

        /// <summary>
        /// Produces a RegisterInvoiceItem through the view model's mapper.
        /// </summary>
        private RegisterInvoiceItem CloneInvoiceItem(Common.DTOs.Document.Invoice.InvoiceItemDto item)
        {
            return ViewModel.Mapper.Map<RegisterInvoiceItem>(item);
        }

        /// <summary>
        /// Recomputes the line's amounts after its quantity, price or discount changes, so the
        /// value used in the totals stays current.
        /// </summary>
        private void RecalculateStagedItem(RegisterInvoiceItem item)
        {
            ViewModel.InvoiceCalculationService.CalculateDocumentItem(item, true,
                ViewModel.ParameterLoader.CompoundItemMode);
        }

        private void Subscribe()
        {
            if (SubscribedViewModel == null)
            {
                return;
            }

            // A single item change, a bulk item change and a new document all lead to a full reset
            // through RefreshAndRender.
            SubscribedViewModel.OnDocumentItemChanged += OnDocumentItemChanged;
            SubscribedViewModel.OnDocumentItemsChanged += OnDocumentItemsChanged;
            SubscribedViewModel.OnNewDocumentInitialized += OnDocumentItemsChanged;
        }

        private void Unsubscribe()
        {
            if (SubscribedViewModel == null)
            {
                return;
            }

            SubscribedViewModel.OnDocumentItemChanged -= OnDocumentItemChanged;
            SubscribedViewModel.OnDocumentItemsChanged -= OnDocumentItemsChanged;
            SubscribedViewModel.OnNewDocumentInitialized -= OnDocumentItemsChanged;
        }

        /// <summary>
        /// Moves the refresh onto the component's dispatcher, because the event can be raised
        /// outside it, and does not wait for it.
        /// </summary>
        private void OnDocumentItemChanged(object? sender, object model)
        {
            _ = InvokeAsync(RefreshAndRender);
        }

        private void OnDocumentItemsChanged(object? sender, EventArgs e)
        {
            _ = InvokeAsync(RefreshAndRender);
        }

        /// <summary>
        /// Discards the staging, rebuilds the list, recomputes the total and display, and then
        /// re-renders.
        /// </summary>
        private async Task RefreshAndRender()
        {
            ResetStagedItems();
            RefreshInvoiceItems();
            await UpdateStagedTotalAsync();
            StateHasChanged();
        }

        /// <summary>
        /// Detaches from the view model and frees the semaphore. It then puts the customer display
        /// back to the document's own lines and summary with no staged changes.
        /// </summary>
        public async ValueTask DisposeAsync()
        {
            Unsubscribe();
            ItemSelectionSemaphore.Dispose();

            if (ViewModel != null)
            {
                await Services.CustomerDisplay.PortraitSelectionPosDisplay.ShowAsync(
                    ViewModel.DisplayService,
                    ViewModel.Document.Items,
                    new SelectItemsPortraitChanges(),
                    ViewModel.GetInvoiceSummary());
            }

            GC.SuppressFinalize(this);
        }
    }
}
