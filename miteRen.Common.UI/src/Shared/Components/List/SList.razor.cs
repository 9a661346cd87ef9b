/*
 * Shows a list of items, either from the in-memory Items sequence or page by page through the
 * OnRead callback, and optionally lets the user select items. Selection is kept in SelectedItems.
 * Each change goes out through SelectedItemsChanged, so a parent can bind it both ways. Enter or
 * Space on an item is routed through ToggleSelection.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;

namespace miteRen.Common.UI.Shared.Components.List;

public partial class SList<TItem> : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public RenderFragment<TItem>? ItemTemplate { get; set; }

    [Parameter]
    public RenderFragment? HeaderContent { get; set; }

    [Parameter]
    public RenderFragment? FooterContent { get; set; }

    [Parameter]
    public float ItemSize { get; set; } = 68;

    [Parameter]
    public int OverscanCount { get; set; } = 5;

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public IEnumerable<TItem>? Items { get; set; }

    [Parameter]
    public EventCallback<SListReadEventArgs<TItem>> OnRead { get; set; }

    [Parameter]
    public bool AllowItemSelection { get; set; }

    [Parameter]
    public SListSelectionMode SelectionMode { get; set; }

    [Parameter]
    public IEnumerable<TItem> SelectedItems { get; set; } = [];

    [Parameter]
    public EventCallback<IEnumerable<TItem>> SelectedItemsChanged { get; set; }

    /// <summary>
    /// Reuses Items when it is already an ICollection. Otherwise each read copies it into a new
    /// collection, and null gives an empty one.
    /// </summary>
    private ICollection<TItem>? VirtualizedItems =>
        Items is ICollection<TItem> collection ? collection : Items is null ? [] : [.. Items];
    /// <summary>
    /// AllowItemSelection only counts while SelectionMode is None, where it turns on Multiple; an
    /// explicit mode always wins.
    /// </summary>
    private SListSelectionMode EffectiveSelectionMode => SelectionMode switch
    {
        SListSelectionMode.None when AllowItemSelection => SListSelectionMode.Multiple,
        SListSelectionMode.None => SListSelectionMode.None,
        _ => SelectionMode,
    };

    private bool IsItemSelectionEnabled =>
        EffectiveSelectionMode != SListSelectionMode.None;

    private bool IsSingleSelection =>
        EffectiveSelectionMode == SListSelectionMode.Single;

    /// <summary>
    /// Matching uses default equality, so items without value equality match only by reference.
    /// </summary>
    private bool IsSelected(TItem item) =>
        SelectedItems.Contains(item, EqualityComparer<TItem>.Default);

    /// <summary>
    /// Trim drops the trailing space left in the unselected case when single mode is off, giving
    /// "s-list-selectable-item".
    /// </summary>
    private string GetSelectableItemClass(TItem item) =>
        IsSelected(item)
            ? $"s-list-selectable-item {(IsSingleSelection ? "s-list-selectable-item-single " : string.Empty)}s-list-selectable-item-selected"
            : $"s-list-selectable-item {(IsSingleSelection ? "s-list-selectable-item-single" : string.Empty)}".Trim();

    private async Task ToggleSelection(TItem item)
    {
        // Edits a copy so the incoming parameter sequence is never mutated.
        var selectedItems = SelectedItems.ToList();
        var selectedIndex = selectedItems.FindIndex(selectedItem =>
            EqualityComparer<TItem>.Default.Equals(selectedItem, item));

        if (IsSingleSelection)
        {
            // In single mode, choosing the sole selected item keeps it selected; any other choice
            // replaces the selection with this item.
            if (selectedIndex >= 0 && selectedItems.Count == 1)
                return;

            selectedItems = [item];
        }
        else if (selectedIndex >= 0)
        {
            selectedItems.RemoveAt(selectedIndex);
        }
        else
        {
            selectedItems.Add(item);
        }

        // Setting the local value updates rendering before the parent passes the parameter back.
        SelectedItems = selectedItems;
        await SelectedItemsChanged.InvokeAsync(selectedItems);
    }

    private async Task OnItemKeyDown(KeyboardEventArgs args, TItem item)
    {
        if (!string.Equals(args.Key, "Enter", StringComparison.Ordinal) &&
            !string.Equals(args.Key, " ", StringComparison.Ordinal))
        {
            return;
        }

        await ToggleSelection(item);
    }

    private async ValueTask<ItemsProviderResult<TItem>> ReadItems(ItemsProviderRequest request)
    {
        SListReadEventArgs<TItem> args = new(request.StartIndex, request.Count, request.CancellationToken);
        // The handler is expected to fill Items and TotalCount on args, which are read only after
        // it completes.
        await OnRead.InvokeAsync(args);
        return new ItemsProviderResult<TItem>(args.Items, args.TotalCount);
    }
}
