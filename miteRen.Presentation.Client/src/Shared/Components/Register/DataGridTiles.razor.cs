/*
 * Shows register items as a virtualized grid of clickable tiles by handing an STiles component the
 * model's items, column count and version token, with a render callback for each tile and one for
 * placeholders. Each tile becomes one of three shapes: a group tile that reports its group id, an
 * image tile, or a text tile, and item tiles report the clicked item. When an image fails to load,
 * its source is remembered, and later renders of that item fall back to the text layout. On
 * mobile, repeat clicks on the same item within a short window are dropped. The parent can force a
 * rebind or a redraw through the public reload and refresh methods.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.DTOs.Document;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Layout.Tiles;
using miteRen.Presentation.Client.Model.DataGridTiles;
using miteRen.Presentation.Client.Model.Register;
using System.Collections.Concurrent;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register;
public class DataGridTiles<T, TItem, H> : ComponentBase

	where T : DocumentHeadDto
	where TItem : DocumentItemDto
	where H : RegisterHeaderViewModel<T>
{
	/// <summary>
	/// Minimum gap in milliseconds between two accepted mobile clicks on the same item key,
	/// compared against differences of Environment.TickCount64 in HandleItemClick.
	/// </summary>
	const long LockWindowMs = 150;

	/// <summary>
	/// Raw stylesheet that BuildRenderTree emits after the grid; the render methods set these class
	/// names as literal strings, so renaming a class means changing both places.
	/// </summary>
	const string TileStyles = """
	<style>

	    .no-headers-grid .k-grid-header {
	        display: none;
	    }

	    .noBorders table tbody tr td {
	        border: 0px !important;
	        border-bottom: 0px !important;
	    }

	    .dgTileGrid {
	        width: 100%;
	        height: 100%;
	        padding-top: 16px;
	    }

	    .dgTileGrid td {
	        background-color: white;
	    }

	    .dgTileCard {
	        width: 100%;
	        height: 100%;
	        box-shadow: 0px 3px 6px #0000001A;
	    }

	    .dgTileCardBody {
	        padding: 0px;
	        overflow-y: hidden;
	        position: relative;
	        align-items: center;
	    }

	    .dgTileCardBodyId {
	        padding: 0 4px;
	        width: 100%;
	        display: flex;
	        align-items: center;
	        justify-content: center;
	        white-space: nowrap;
	        text-overflow: ellipsis;
	        overflow: hidden;
	        font-family: "Open Sans";
	        font-weight: 400;
	        font-size: 14px;
	        line-height: 1;
	        text-align: center;
	        color: #757575;
	        height: 26px;
	    }

	    .dgTileCardBodyText {
	        font-size: 14px;
	        font-weight: 400;
	        padding-left: 15px;
	        padding-right: 15px;
	        width: 100%;
	        white-space: nowrap;
	        text-overflow: ellipsis;
	        overflow: hidden;
	        height: 25px;
	    }

	    .dgTileCardBodyTitle {
	        font-size: 14px;
	        font-weight: 500;
	        padding: 0 15px;
	        width: 100%;
	        height: 60px;
	        line-height: 1.2;
	        text-align: center;

	        display: flex;
	        justify-content: center;
	        align-items: center;

	        overflow: hidden;

	        white-space: normal;
	        word-break: break-word;
	    }

	    .dgTileCardBodyItemTitle {
	        /* Keep the title row fixed while long names paint over adjacent rows. */
	        overflow: visible;
	        z-index: 1;
	    }

	    .dgTileCardBodySubText {
	        color: gray;
	        font-size: 14px;
	        font-weight: 400;
	        width: 100%;
	        white-space: nowrap;
	        text-overflow: ellipsis;
	        overflow: hidden;
	        height: 20px;
	    }

	    .dgTileCardFooterText {
	        color: #005E96;
	        font-size: 14px;
	        font-weight: 600;
	        width: 100%;
	        white-space: nowrap;
	        height: 25px;
	    }

	    .dgTileButton {
	        min-width: 80px;
	        width: 100%;
	        height: 100%;
	        padding: 0px;
	        border-width: 0px;
	        margin-left: 0px;
	        margin-right: 0px;
	        background-color: transparent;
	        display: grid;
	    }

	    .dgTileButton:hover {
	        background-color: #e6f1f8 !important;
	    }

	    .dgTileImageButton {
	        grid-template-rows: 8px minmax(0, 1fr);
	    }

	    .dgTileImageContent {
	        display: grid;
	        grid-template-columns: repeat(auto-fit, minmax(min(100%, 90px), 1fr));
	        grid-template-rows: minmax(0, 1fr);
	        align-items: center;
	        gap: 8px;
	        min-height: 0;
	        padding: 10px;
	    }

	    .dgTileImage {
	        width: 100%;
	        height: 100%;
	        min-height: 0;
	        object-fit: contain;
	    }

	    .dgTileImageDetails {
	        display: flex;
	        flex-direction: column;
	        align-items: center;
	        justify-content: center;
	        gap: 6px;
	        min-width: 0;
	        max-height: 100%;
	        overflow: hidden;
	    }

	    .dgTileImageDetails .dgTileCardBodyTitle {
	        height: auto;
	        max-height: 50px;
	        padding: 0;
	    }

	    .dgTileImageDetails .dgTileCardFooterText {
	        height: auto;
	        text-overflow: ellipsis;
	        overflow: hidden;
	    }

	    .dgGroupTileButton {
	        grid-template-rows: 8px 1fr;
	    }

	    .dgGroupTileTitle {
	        display: flex;
	        align-items: center;
	        justify-content: center;
	        min-width: 0;
	        padding: 15px;
	        overflow: hidden;
	        font-size: 16px;
	        font-weight: 600;
	        line-height: 1.25;
	        text-align: center;
	        overflow-wrap: anywhere;
	    }

	    .dgTileCardBodyLeft {
	        width: 15%;
	        float: left;
	        display: flex;
	        height: 100%;
	        position: relative;
	        flex: 1;
	        z-index: 1;
	    }

	    .dgTileCardBodyRight {
	        width: 85%;
	        float: right;
	        position: relative;
	        flex: 1;
	        z-index: 2;
	        background-color: white;
	        border-left: 2px solid #f5f5f5 !important;
	    }

	    .dgTileCardBodyRight:hover {
	        background-color: #f5f5f5 !important;
	    }

	    .dgTileCardBodyContainer {
	        height: 100%;
	    }

	    .dgInventoryButton {
	        background-color: transparent !important;
	        width: 100%;
	        height: 24px;
	    }

	    .dgInventoryButton:disabled {
	        background-color: lightgray !important;
	    }

	    .dgTileCardBodyLeftDisabled {
	        background-color: lightgray;
	    }

	    .inventory-icon {
	        height: 10px;
	        width: 10px;
	    }

	    .dgTileCardBodyInventory {
	        border-top: 1px solid #E6E6E6;
	        height: 24px;
	    }

	    .dgTileCardBodyItem {
	        height: inherit;
	    }
	</style>
	""";

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = default!;

    [Parameter]
	public DataGridTilesViewModel<T, TItem, H> Model { get; set; }


	[Parameter]
	public EventCallback<RegisterDataGridTileItem> OnItemClicked { get; set; } = default!;

	[Parameter]
	public EventCallback<RegisterDataGridTileItem> OnInventoryClicked { get; set; }

	[Parameter]
	public EventCallback<string> OnGroupClicked { get; set; }

	/// <summary>
	/// Captured by BuildRenderTree's reference capture, so it stays null until the first render
	/// completes; ReloadData tolerates that with a null-conditional call.
	/// </summary>
	private STiles<RegisterDataGridGroupTileItem> STiles { get; set; }
	[Parameter]
	public bool DisplayName2 { get; set; } = false;

	/// <summary>
	/// Image sources whose img element raised onerror; RenderTile checks it to choose the text
	/// layout, and entries are only ever added.
	/// </summary>
	private readonly HashSet<string> failedImageSources = new();
	/// <summary>
	/// Last accepted click time per item key, used only on mobile; a missing key reads as 0 through
	/// GetOrAdd.
	/// </summary>
	private readonly ConcurrentDictionary<string, long> _clickTimestamps = new();

	/// <summary>
	/// STiles parameters are set by name, so each string must match a parameter on STiles; Blazor
	/// throws at render time for a name the component doesn't declare.
	/// </summary>
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<STiles<RegisterDataGridGroupTileItem>>(0);
		builder.AddComponentParameter(1, "Items", Model.ItemsToShow);
		builder.AddComponentParameter(2, "Columns", Model.NumberOfColumns);
		builder.AddComponentParameter(3, "ItemSize", 166f);
		builder.AddComponentParameter(4, "ColumnSpacing", 5);
		builder.AddComponentParameter(5, "RowSpacing", 10);
		builder.AddComponentParameter(6, "VersionToken", Model.ItemsToShowVersion);
		builder.AddComponentParameter(7, "Placeholder", (RenderFragment)RenderPlaceholderTile);
		// Each grid item becomes a fragment that defers to RenderTile with the tile's own builder,
		// so the tile markup lives in this class while STiles decides which items are drawn.
		builder.AddComponentParameter(8, "ItemTemplate", (RenderFragment<RegisterDataGridGroupTileItem>)(item => tileBuilder => RenderTile(tileBuilder, item)));
		builder.AddComponentReferenceCapture(9, component => STiles = (STiles<RegisterDataGridGroupTileItem>)component);
		builder.CloseComponent();
		// Emitted after the grid on every render so the tile classes apply to both real tiles and
		// placeholders.
		builder.AddMarkupContent(10, TileStyles);
	}

	/// <summary>
	/// Wraps any body fragment in a TelerikCard with a CardBody, so every tile kind and the
	/// placeholder share the same outer card and sizing classes.
	/// </summary>
	private static void RenderTileCard(RenderTreeBuilder builder, RenderFragment body)
	{
		builder.OpenComponent<TelerikCard>(0);
		builder.AddComponentParameter(1, "Class", "dgTileCard");
		builder.AddAttribute(2, "ChildContent", (RenderFragment)(cardBuilder =>
		{
			cardBuilder.OpenComponent<CardBody>(3);
			cardBuilder.AddComponentParameter(4, "Class", "dgTileCardBody");
			cardBuilder.AddAttribute(5, "ChildContent", body);
			cardBuilder.CloseComponent();
		}));
		builder.CloseComponent();
	}

	/// <summary>
	/// Mirrors the text tile's row structure with empty divs: colour strip, id, title, optional
	/// second name, sub text and footer. The placeholder therefore keeps the height of a real tile.
	/// </summary>
	private void RenderPlaceholderTile(RenderTreeBuilder builder)
	{
		RenderTileCard(builder, body =>
		{
			body.OpenElement(0, "div");
			body.AddAttribute(1, "class", "dgTileCardBodyContainer");
			body.OpenElement(2, "div");
			body.AddAttribute(3, "class", "dgTileCardBodyItem");
			body.OpenElement(4, "button");
			body.AddAttribute(5, "class", "dgTileButton prevent-select");
			body.AddMarkupContent(6, "<div style=\"height:8px;width:100%\"></div><div class=\"dgTileCardBodyId\"></div><div class=\"dgTileCardBodyTitle\"></div>");
			// Must follow the same DisplayName2 switch as RenderTextTile, or placeholders and real
			// tiles would differ by one row.
			if (DisplayName2)
			{
				body.AddMarkupContent(7, "<div class=\"dgTileCardBodyText\"></div>");
			}
			body.AddMarkupContent(8, "<div class=\"dgTileCardBodySubText\"></div><div class=\"dgTileCardFooterText\"></div>");
			body.CloseElement();
			body.CloseElement();
			body.CloseElement();
		});
	}

	/// <summary>
	/// A null item renders nothing; an item tile with no Item still renders an empty card, because
	/// the check happens inside the card body.
	/// </summary>
	private void RenderTile(RenderTreeBuilder builder, RegisterDataGridGroupTileItem item)
	{
		if (item is null)
		{
			return;
		}

		RenderTileCard(builder, body =>
		{
			if (item.IsGroupTile)
			{
				RenderGroupTile(body, item);
				return;
			}

			if (item.Item is null)
			{
				return;
			}

			body.OpenElement(0, "div");
			body.AddAttribute(1, "class", "dgTileCardBodyContainer");
			body.OpenElement(2, "div");
			body.AddAttribute(3, "class", "dgTileCardBodyItem");

			string imageSource = item.Item.ImageSource;
			// A null source, or a source already recorded as failed, takes the text layout. For
			// example, once an image raises onerror, the next render of that item draws its id and
			// text instead of the image.
			if (imageSource != null && !failedImageSources.Contains(imageSource))
			{
				RenderImageTile(body, item, imageSource);
			}
			else
			{
				RenderTextTile(body, item);
			}

			body.CloseElement();
			body.CloseElement();
		});
	}

	/// <summary>
	/// Group tiles use sequence numbers 10 to 18, image tiles 20 to 41 and text tiles 50 to 72.
	/// These ranges don't overlap the body's 0 to 3, so each branch keeps distinct sequence numbers
	/// for diffing.
	/// </summary>
	private void RenderGroupTile(RenderTreeBuilder builder, RegisterDataGridGroupTileItem item)
	{
		builder.OpenElement(10, "button");
		builder.AddAttribute(11, "class", "dgTileButton dgGroupTileButton prevent-select");
		builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleGroupClick(item.GroupId)));
		builder.OpenElement(13, "div");
		// The group colour is concatenated straight into the inline style as the strip's
		// background.
		builder.AddAttribute(14, "style", "height:8px;width:100%;background-color:" + item.GroupColor);
		builder.CloseElement();
		builder.OpenElement(15, "div");
		builder.AddAttribute(16, "class", "dgGroupTileTitle");
		builder.AddAttribute(17, "title", item.GroupName);
		builder.AddContent(18, item.GroupName);
		builder.CloseElement();
		builder.CloseElement();
	}

	/// <summary>
	/// Shows the image beside the title and footer. Unlike the text layout, it has no id, second
	/// name or sub text.
	/// </summary>
	private void RenderImageTile(RenderTreeBuilder builder, RegisterDataGridGroupTileItem item, string imageSource)
	{
		builder.OpenElement(20, "button");
		builder.AddAttribute(21, "class", "dgTileButton dgTileImageButton prevent-select");
		builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleItemClick(item.Item)));
		builder.OpenElement(23, "div");
		builder.AddAttribute(24, "style", "height:8px;width:100%;background-color:" + item.EffectiveColor);
		builder.CloseElement();
		builder.OpenElement(25, "div");
		builder.AddAttribute(26, "class", "dgTileImageContent");
		builder.OpenElement(27, "img");
		builder.AddAttribute(28, "class", "dgTileImage");
		builder.AddAttribute(29, "src", imageSource);
		builder.AddAttribute(30, "alt", "");
		// The callback's receiver is this component, so ComponentBase re-renders after
		// OnImageError records the source.
		builder.AddAttribute(31, "onerror", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.ErrorEventArgs>(this, () => OnImageError(imageSource)));
		builder.CloseElement();
		builder.OpenElement(32, "div");
		builder.AddAttribute(33, "class", "dgTileImageDetails");
		builder.OpenElement(34, "div");
		builder.AddAttribute(35, "class", "dgTileCardBodyTitle");
		builder.AddAttribute(36, "title", item.Item.Text);
		builder.AddContent(37, item.Item.Text);
		builder.CloseElement();
		builder.OpenElement(38, "div");
		builder.AddAttribute(39, "class", "dgTileCardFooterText");
		builder.AddAttribute(40, "title", item.Item.FooterText);
		builder.AddContent(41, item.Item.FooterText);
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}

	private void RenderTextTile(RenderTreeBuilder builder, RegisterDataGridGroupTileItem item)
	{
		builder.OpenElement(50, "button");
		builder.AddAttribute(51, "class", "dgTileButton prevent-select");
		builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleItemClick(item.Item)));
		builder.OpenElement(53, "div");
		builder.AddAttribute(54, "style", "height:8px;width:100%;background-color:" + item.EffectiveColor);
		builder.CloseElement();
		builder.OpenElement(55, "div");
		builder.AddAttribute(56, "class", "dgTileCardBodyId");
		builder.AddAttribute(57, "title", item.Item.Text);
		// Shows the Id, but the tooltip uses Text, the same as the title row below it.
		builder.AddContent(58, item.Item.Id);
		builder.CloseElement();
		builder.OpenElement(59, "div");
		builder.AddAttribute(60, "class", "dgTileCardBodyTitle dgTileCardBodyItemTitle");
		builder.AddAttribute(61, "title", item.Item.Text);
		builder.AddContent(62, item.Item.Text);
		builder.CloseElement();
		// The optional second-name row; 63 to 66 stay reserved, so toggling it doesn't shift later
		// sequence numbers.
		if (DisplayName2)
		{
			builder.OpenElement(63, "div");
			builder.AddAttribute(64, "class", "dgTileCardBodyText");
			builder.AddAttribute(65, "title", item.Item.Text2);
			builder.AddContent(66, item.Item.Text2);
			builder.CloseElement();
		}
		builder.OpenElement(67, "div");
		builder.AddAttribute(68, "class", "dgTileCardBodySubText");
		builder.AddContent(69, item.Item.SubText);
		builder.CloseElement();
		builder.OpenElement(70, "div");
		builder.AddAttribute(71, "class", "dgTileCardFooterText");
		builder.AddContent(72, item.Item.FooterText);
		builder.CloseElement();
		builder.CloseElement();
	}

	private void OnImageError(string imageSource)
	{
		failedImageSources.Add(imageSource);
	}

    /// <summary>
    /// Asks JS to drop focus without awaiting it, then raises OnItemClicked. On mobile it first
    /// throttles per item, for example: accept at 10,000 ms and store it; a click at 10,100 gives a
    /// gap of 100, below 150, so it's dropped; a click at 10,200 gives 200 and is accepted.
    /// </summary>
    private Task HandleItemClick(RegisterDataGridTileItem item)
    {
        _ = JSRuntime.InvokeVoidAsync("removeFocus");

        if (item is null)
        {
            return Task.CompletedTask;
        }

        if (MobileHelper.IsMobile)
        {
            string? key = item.Id?.ToString();
            // On mobile, an item with a null Id is never reported; on desktop the same item still
            // raises OnItemClicked.
            if (key is null) { return Task.CompletedTask; }

            long now  = Environment.TickCount64;
            long last = _clickTimestamps.GetOrAdd(key, 0L);

            // Dropped clicks don't update the stored time, so the window always counts from the
            // last accepted click.
            if (now - last < LockWindowMs) { return Task.CompletedTask; }

            _clickTimestamps[key] = now;
            return OnItemClicked.InvokeAsync(item);
        }

        return OnItemClicked.InvokeAsync(item);
    }

	/// <summary>
	/// Same focus removal as item clicks, but group clicks are never throttled.
	/// </summary>
	private Task HandleGroupClick(string groupId)
	{
		_ = JSRuntime.InvokeVoidAsync("removeFocus");
		return OnGroupClicked.InvokeAsync(groupId);
	}

    /// <summary>
    /// Always allows re-rendering, so every parameter set and every StateHasChanged redraws the
    /// grid.
    /// </summary>
    protected override bool ShouldRender()
    {
        return true;
    }

    /// <summary>
    /// Raises OnItemClicked directly, skipping the focus removal and the mobile throttle in
    /// HandleItemClick.
    /// </summary>
    protected Task OnItemClickedHandler(RegisterDataGridTileItem item)
	{
		return OnItemClicked.InvokeAsync(item);
	}
	protected Task OnInventoryClickedHandler(RegisterDataGridTileItem item)
	{
		return OnInventoryClicked.InvokeAsync(item);
	}


	/// <summary>
	/// Asks the captured STiles to rebind, if it exists yet, then queues a redraw through
	/// InvokeAsync so callers off the renderer's dispatcher can use it; the returned task isn't
	/// awaited.
	/// </summary>
	public void ReloadData()
	{
		STiles?.Rebind();
		InvokeAsync(() => StateHasChanged());
	}


	/// <summary>
	/// Same redraw as ReloadData without the rebind, returning the task so the caller can await it.
	/// </summary>
	public Task Refresh()
	{
		return InvokeAsync(() => StateHasChanged());
	}
}
