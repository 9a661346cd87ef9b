/*
 * Renders a horizontal row of tiles from a view model and, when the model allows it, keeps exactly
 * one tile marked as selected. On initialization, a preselected item is reported through
 * OnTileClicked, so the parent reacts to it as if it had been clicked. After each render, the
 * container and both overflow indicator elements go to tilesIndicator.initHorizontal. Disposal
 * calls tilesIndicator.disposeHorizontal for the same container.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.UI.Shared.Model.HTiles;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components;

public partial class HTiles : ComponentBase, IAsyncDisposable
{
    #region Injects

    [Inject] private IJSRuntime JS { get; set; }

    #endregion

    #region Parameters

    [Parameter]
    public HTilesViewModel? Model { get; set; }

    [Parameter]
    public RenderFragment<HTileItem>? ItemBodyTemplate { get; set; }

    [Parameter]
    public EventCallback<HTileItem> OnTileClicked { get; set; }

    [Parameter]
    public bool BottomBorder { get; set; } = true;

    #endregion

    #region Private Members

    /// <summary>
    /// These references are only valid once a render has bound them, which is why they are used
    /// from OnAfterRenderAsync onward.
    /// </summary>
    private ElementReference _container;
    private ElementReference _leftOverflowIndicator;
    private ElementReference _rightOverflowIndicator;

    #endregion

    #region Lifecycle Methods

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // This covers a model built with SelectedItem already set; the item's IsSelected flag is
        // not touched here.
        if (Model is { SelectedItem: not null })
        {
            await OnTileClicked.InvokeAsync(Model.SelectedItem);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        // This runs on every render, not only the first, so the script receives the current
        // elements each time.
        await JS.InvokeVoidAsync(
            "tilesIndicator.initHorizontal",
            _container,
            _leftOverflowIndicator,
            _rightOverflowIndicator);
    }

    #endregion

    #region Click Actions

    Task OnTileButtonClicked(MouseEventArgs args, HTileItem item)
    {
        if (Model is null)
        {
            return Task.CompletedTask;
        }

        if (Model.AllowSelect)
        {
            // The previous selection is cleared only if it is a different item, so clicking the
            // selected tile again leaves it selected.
            if (Model.SelectedItem is not null && Model.SelectedItem != item)
            {
                Model.SelectedItem.IsSelected = false;
            }

            Model.SelectedItem = item;
            item.IsSelected = true;
        }

        // The callback fires even when selection is off, so plain clicks still reach the parent.
        return OnTileClicked.InvokeAsync(item);
    }

    #endregion

    #region Lifecycle Methods

    public async ValueTask DisposeAsync()
    {
        try
        {
            // A closed circuit or unavailable JS interop, for example during prerendering, is
            // swallowed so that disposal does not throw.
            await JS.InvokeVoidAsync("tilesIndicator.disposeHorizontal", _container);
        }
        catch (JSDisconnectedException)
        {
            // Ignore
        }
        catch (InvalidOperationException)
        {
            // Ignore
        }
    }

    #endregion
}
