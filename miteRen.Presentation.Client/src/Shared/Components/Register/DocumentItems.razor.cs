/*
 * Abstract Blazor base for a document's item grid. On initialization it registers named cell
 * actions in Events, loads items through the cascading ViewModel and subscribes to four of its
 * events. The event handlers either re-render, reload items or scroll the grid through JavaScript
 * calls keyed by Id. Quantity and discount actions cast the row object to TItem, then call either
 * the abstract dialogs that subclasses supply or ViewModel.ChangeQuantity. Dispose removes the
 * same four handlers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Helpers;
using miteRen.Presentation.Client.Model.Register;
using Telerik.Blazor.Components.Common;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public abstract class DocumentItems<T, TItem, H>: BaseComponent, IDocumentItems 
    where T: DocumentHeadDto
    where TItem: DocumentItemDto
    where H: RegisterHeaderViewModel<T>
{
    [CascadingParameter]
    public RegisterBaseViewModel<T, TItem, H>? ViewModel { get; set; }
    [Inject]
    public IJSRuntime JSRuntime { get; set; } = null!;
    [Parameter]
    public string Id { get; set; } = null!;
    /// <summary>
    /// Maps a field or action name to a handler that receives the grid row as object; each handler
    /// casts it to TItem, so a row of another type throws InvalidCastException.
    /// </summary>
    protected Dictionary<string, Func<object, Task>> Events { get; set; } = [];
    [Parameter]
    public int RowHeight { get; set; } = 50;
    [Parameter]
    public string LeftRightBorderWidth { get; set; } = "5px";
    [Parameter]
    public bool IsReadonly { get; set; }
    [Parameter]
    public bool AllowItemSelection { get; set; }
    [Parameter]
    public bool Resizable { get; set; }
    [Parameter]
    public bool Reorderable { get; set; }
    [Parameter]
    public bool ColumnsSelectable { get; set; }
    protected bool IsCompoundEnabled { get; set; } = false;
    /// <summary>
    /// Set from OnScrollToItem and cleared again once a scroll task finishes.
    /// </summary>
    protected TItem? LastAddeditem { get; set; } = null;
    protected abstract string[] ColumnIds { get; }
    private readonly int scrollToEndDelay = 250;
    private readonly int scrollToStartDelay = 500;
    protected override void OnInitialized()
    {
        base.OnInitialized();
        // Runs once per instance; Dictionary.Add throws on a duplicate key, so calling SetActions
        // again would fail.
        SetActions();
        if (ViewModel != null)
        {
            ViewModel.GetDocumentItems();
            ViewModel.OnScrollToItem += RegisterDocumentViewModel_OnScrollToItem;
            ViewModel.OnDocumentItemChanged += RegisterDocumentViewModel_OnDocumentItemChanged;
            ViewModel.OnDocumentItemsChanged += RegisterDocumentViewModel_OnDocumentItemsChanged;
            ViewModel.OnNewDocumentInitialized += DocumentModel_OnNewDocumentInitialized;
            IsCompoundEnabled = ViewModel.ParameterLoader.CommonParameters?.CompoundEnabled ?? false;
        }
    }

    private void SetActions()
    {
        Events.Add("DiscountPercent", ShowBaseDiscountDialog);
        Events.Add("Quantity", ShowBaseQuantityDialog);
        // The step buttons pass +1 and -1 as the quantity change, for example a quantity of 3
        // becomes 4 on Quantity_Up.
        Events.Add("Quantity_Up", async (item) =>
        {
            _ = JSRuntime.InvokeVoidAsync("removeFocus");
            await ChangeBaseQuantity(item, 1);
        });
        Events.Add("Quantity_Down", async (item) =>
        {
            _ = JSRuntime.InvokeVoidAsync("removeFocus");

            await ChangeBaseQuantity(item, -1);
        });
    }

    protected abstract Task ShowDiscountDialog(TItem item, string FieldName = "DiscountPercent");
    protected Task ShowBaseDiscountDialog(object item)
    {
        _ = JSRuntime.InvokeVoidAsync("removeFocus");
        var discountItem = (TItem)item;
        return ShowDiscountDialog(discountItem);
    }
    protected async Task ChangeBaseQuantity(object item, decimal change)
    {
        _ = JSRuntime.InvokeVoidAsync("removeFocus");
            var quantityItem = (TItem)item;
            // Requires ViewModel to be set, as the null-forgiving operator gives no check.
            await ViewModel!.ChangeQuantity(quantityItem, change);
    }
    protected Task ShowBaseQuantityDialog(object item)
    {
        _ = JSRuntime.InvokeVoidAsync("removeFocus");
        var quantityItem = (TItem)item;
        return ShowQuantityDialog(quantityItem);
    }

    protected abstract Task ShowQuantityDialog(TItem item);

    private void RegisterDocumentViewModel_OnDocumentItemChanged(object? sender, RegisterBaseViewModel<T, TItem, H> e)
    {
        // InvokeAsync is used because the ViewModel may raise the event outside the renderer's
        // synchronization context.
        _ = InvokeAsync(StateHasChanged);
    }

    private void RegisterDocumentViewModel_OnDocumentItemsChanged(object? sender, EventArgs e)
    {
        RefreshDocumentItems();
    }

    private void RegisterDocumentViewModel_OnScrollToItem(object? sender, TItem e)
    {
        LastAddeditem = e;
        ScrollToEnd();
    }

    protected void RefreshDocumentItems()
    {
        ViewModel!.GetDocumentItems();
    }

    private void DocumentModel_OnNewDocumentInitialized(object? sender, EventArgs e)
    {
        // Both calls return at once; each schedules its script through TaskHelper with StartDelay
        // 250 and passes its own delay to the script, 250 for the end and 500 for the start.
        ScrollToEnd();
        ScrollToStart();
    }

    public void ScrollToEnd()
    {
        TaskHelper.ExecuteTask(async cancellationToken =>
        {
            try
            {
                await JSRuntime.InvokeAsync<Task>("InvoiceItemsScrollToEnd", cancellationToken, Id, scrollToEndDelay);
                await Task.Delay(500, cancellationToken);
            }
            catch (TaskCanceledException)
            {
                // Task was canceled, no further action needed
            }

            // Outside the try, so LastAddeditem is cleared even when the scroll is canceled,
            // unlike ScrollToStart, which clears it only on success.
            LastAddeditem = null;
        }, StartDelay: 250);
    }
    
    public void ScrollToStart()
    {
        TaskHelper.ExecuteTask(async cancellationToken =>
        {
            try
            {
                await JSRuntime.InvokeAsync<Task>("InvoiceItemsScrollToStart", cancellationToken, Id, scrollToStartDelay);
                await Task.Delay(500, cancellationToken);
                LastAddeditem = null;
            }
            catch (TaskCanceledException)
            {
                // Task was canceled, no further action needed
            }
        }, StartDelay: 250);
    }
    public async Task RefreshScrollBeforeDelete()
    {
        // The script gets Id, RowHeight and the DisplayedDocumentItems count as it stands at call
        // time.
        await JSRuntime.InvokeAsync<Task>("InvoiceItemsRefreshScrollBeforeDelete", Id, RowHeight, ViewModel!.DisplayedDocumentItems.Count);
    }

    public async Task HandlePriceDialog(DocumentItemDto item)
    {
        // Read-only grids ignore price edits without opening the dialog.
        if (IsReadonly) return;
        var result = await ViewModel!.PosDialogService.GetItemPriceDialog(item.Id, item.Name, item.ItemPrice);
        // A null ItemId means the dialog was dismissed; nothing changes.
        if (result.ItemId == null)
        {
            return;
        }

        // A confirmed empty price sets the price to 0.
        item.ItemPrice = result.Value ?? 0;
        // Marks the price as entered by hand, then every item is recalculated with the new price.
        item.ItemPriceSource = (int)ItemPriceSourceEnum.ManuallyEntered;
        await ViewModel.RecalculateAllItems();
    }
    public override void Dispose()
    {
        base.Dispose();
        GC.SuppressFinalize(this);
        if (ViewModel != null)
        {
            // Removes the same four handlers added in OnInitialized so the ViewModel stops calling
            // into this disposed component.
            ViewModel.OnScrollToItem -= RegisterDocumentViewModel_OnScrollToItem;
            ViewModel.OnDocumentItemChanged -= RegisterDocumentViewModel_OnDocumentItemChanged;
            ViewModel.OnDocumentItemsChanged -= RegisterDocumentViewModel_OnDocumentItemsChanged;
            ViewModel.OnNewDocumentInitialized -= DocumentModel_OnNewDocumentInitialized;
        }
    }
}
