/*
 * Tracks which layout button is highlighted, passes search text and layout choices to the parent
 * through callbacks, and adds an item when a confirmed search value matches one EAN. The highlight
 * starts from the stored grid state, while the search control's first-render layout follows
 * CurrentLayout. The cascading view model supplies the search control, EAN lookup and item cache.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.DTOs.Document;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Common.UI.Shared.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public partial class ItemsToolbarPanel<T,TItem, H> : ComponentBase
        where T : DocumentHeadDto
        where TItem : DocumentItemDto
        where H : RegisterHeaderViewModel<T>
{
    public LayoutButtonType SelectedButtonId { get; set; }
    [CascadingParameter]
    public RegisterBaseItemViewModel<T, TItem, H> ViewModel { get; set; } = default!;
    [Parameter] public EventCallback<string> OnSearchValueChanged { get; set; }
    [Parameter] public EventCallback<LayoutButtonType> OnButtonSelectionChanged { get; set; }
    [Parameter] public EventCallback<bool> InventoryFilterChanged { get; set; }
    [Parameter] public LayoutButtonType CurrentLayout { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        // A stored grid state highlights the tile button; otherwise the table button is
        // highlighted.
        SelectedButtonId = LayoutService.LastItemsStateItemGrid ? LayoutButtonType.btnTileList : LayoutButtonType.btnTableList;
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);
        // Runs once, after the first render and only if the search control exists; the table
        // layout passes 1, and any other layout passes 2.
        if (firstRender && ViewModel.ItemSearch is not null)
        {
            if(CurrentLayout == LayoutButtonType.btnTableList)
            {
                await ViewModel.ItemSearch.SwitchLayoutAsync(1);
            }
            else
            {
                await ViewModel.ItemSearch.SwitchLayoutAsync(2);
            }
        }
    }
    private string GetButtonClass(LayoutButtonType btnId)
    {
        // Only the button equal to SelectedButtonId gets the selected class.
        if (btnId == SelectedButtonId)
            return "selectedBtn";

        return "unselectedBtn";
    }

    protected Task SelectButton(LayoutButtonType btnId)
    {
       SelectedButtonId = btnId;
        return OnButtonSelectionChanged.InvokeAsync(SelectedButtonId);
    }

    protected Task OnSearchBoxValueChanged(string searchValue)
    {
        return OnSearchValueChanged.InvokeAsync(searchValue);
    }
    protected async Task OnValueConfirmed(string value)
    {
        if (ViewModel is not null)
        {
            var items = await ViewModel.GetItemsByEAN(value);
            // Zero or several EAN matches add nothing; only a single match goes on.
            if (items is not null && items.Any() && items.Count == 1)
            {
                // The match's ItemCode is looked up by Id in the cached items; if there is no
                // cache hit, nothing is added.
                var item = ViewModel.CodeTableCacheService.Items.Where(w => w.Id == items.First().ItemCode).FirstOrDefault();
                if (item is not null)
                {
                    await ViewModel.AddSelectedItemRequest(item);
                    if (ViewModel.ItemSearch is not null)
                    {
                        await ViewModel.ItemSearch.SetFocus();
                        await ViewModel.ItemSearch.ClearValue();
                    }
                }
            }
        }
        // Runs whether or not an item was added; a null view model counts as true.
        if(ViewModel?.ParameterLoader.RemoveItemSearchFocusOnEnter ?? true)
        {
            Common.Helpers.TaskHelper.ExecuteTask(async cancellationToken =>
            {
                await JS.InvokeVoidAsync("removeFocus");
            }, null, 50);
        }
    }

    /// <summary>
    /// Unlike SelectButton, this only moves the highlight and raises no OnButtonSelectionChanged.
    /// </summary>
    public void SelectLayout(LayoutButtonType btnId)
    {
        SelectedButtonId = btnId;
    }
}
