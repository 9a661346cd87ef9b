/*
 * Renders one Telerik grid column whose cells each show a tile card for a single item, picked from
 * the row's group by ColumnIndex. BuildRenderTree declares a GridColumn with a blank header and
 * passes RenderTile as the cell template. RenderTile copies the item's fields into local strings
 * and builds the card, or writes an empty span when there is no tile text. Clicks on the card's
 * main button and its inventory button go through ItemClicked and InventoryClicked, which raise
 * the parent's callbacks and then call the JavaScript function removeFocus.
 */
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Presentation.Client.Model.Register;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using Telerik.Blazor.Components;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class DataGridTilesColumn : ComponentBase
{
    [Inject]
    private IJSRuntime JS { get; set; }
    [Parameter] public int ColumnIndex { get; set; }
    [Parameter] public string FieldName { get; set; }
    [Parameter] public bool DisplayText2 { get; set; }

    [Parameter] public EventCallback<RegisterDataGridTileItem> OnItemClicked { get; set; }
    [Parameter] public EventCallback<RegisterDataGridTileItem> OnInventoryClicked { get; set; }
    /// <summary>
    /// Returning false stops this component re-rendering after its first render, so the column is
    /// declared once. The cell template still reads the current parameter values each time the grid
    /// invokes it, because RenderTile reads them from this instance.
    /// </summary>
    protected override bool ShouldRender() => false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Field", FieldName);
        // A non-breaking space gives the header cell content but no visible title.
        builder.AddComponentParameter(2, "HeaderTemplate", (RenderFragment)(header => header.AddMarkupContent(0, "&nbsp;")));
        builder.AddComponentParameter(3, "Template", (RenderFragment<object>)RenderTile);
        builder.CloseComponent();
    }

    /// <summary>
    /// Only rows that are RegisterDataGridGroupTileItem can produce a tile. Other row types, or a
    /// ColumnIndex past the end of GroupItems, leave the defaults. For example, with 3 group items
    /// and ColumnIndex 3, the check fails and an empty span is rendered.
    /// </summary>
    private RenderFragment RenderTile(object context) => builder =>
    {
        RegisterDataGridTileItem tileItem = null;
        var groupItem = context as RegisterDataGridGroupTileItem;
        string id = string.Empty;
        string text = string.Empty;
        string text2 = string.Empty;
        string unit = string.Empty;
        string price = string.Empty;
        string color = "lightblue";
        string itemType = string.Empty;

        if (groupItem != null && ColumnIndex < groupItem.GroupItems.Count)
        {
            tileItem = groupItem.GroupItems[ColumnIndex];
            if (tileItem != null)
            {
                // The Id is wrapped in parentheses for display, so an Id of 42 shows as "(42)".
                id = "(" + tileItem.Id + ")";
                text = tileItem.Text;
                text2 = tileItem.Text2;
                unit = tileItem.SubText;
                price = tileItem.FooterText;
                color = tileItem.TileHeaderHtmlColor;
                itemType = tileItem.ItemType;
            }
        }

        // An item whose Text is null or empty renders the same empty span as a missing item.
        if (string.IsNullOrEmpty(text))
        {
            builder.AddMarkupContent(0, "<span></span>");
            return;
        }

        builder.OpenComponent<TelerikCard>(1);
        builder.AddComponentParameter(2, "Class", "dgTileCard");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<CardBody>(0);
            card.AddComponentParameter(1, "Class", "dgTileCardBody");
            card.AddComponentParameter(2, "ChildContent", (RenderFragment)(body =>
            {
                body.OpenElement(0, "div");
                body.AddAttribute(1, "class", "dgTileCardBodyContainer");

                body.OpenElement(2, "div");
                body.AddAttribute(3, "style", "height:10px;width:100%;background-color:" + color);
                body.CloseElement();

                body.OpenElement(4, "div");
                body.AddAttribute(5, "class", "dgTileCardBodyLeft " + (itemType.Equals("S") ? "dgTileCardBodyLeftDisabled" : ""));
                body.OpenComponent<SFlatButton>(6);
                body.AddComponentParameter(7, "Icon", FontIcon.Clipboard);
                body.AddComponentParameter(8, "Class", "dgInventoryButton");
                // The lambda captures the tileItem of this particular cell, so each tile reports
                // its own item.
                body.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => InventoryClicked(tileItem)));
                body.AddComponentParameter(10, "Enabled", !itemType.Equals("S"));
                body.CloseComponent();
                body.CloseElement();

                body.OpenElement(11, "div");
                body.AddAttribute(12, "class", "dgTileCardBodyRight");
                body.OpenElement(13, "button");
                body.AddAttribute(14, "class", "dgTileButton prevent-select");
                body.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ItemClicked(tileItem)));

                body.OpenElement(16, "div");
                body.AddAttribute(17, "class", "dgTileCardBodyId");
                body.AddAttribute(18, "title", text);
                body.AddContent(19, id);
                body.CloseElement();

                body.OpenElement(20, "div");
                body.AddAttribute(21, "class", "dgTileCardBodyText");
                body.AddAttribute(22, "title", text);
                body.AddContent(23, text);
                body.CloseElement();

                if (DisplayText2)
                {
                    body.OpenElement(24, "div");
                    body.AddAttribute(25, "class", "dgTileCardBodyText");
                    body.AddAttribute(26, "title", text);
                    body.AddContent(27, text2);
                    body.CloseElement();
                }

                body.OpenElement(28, "div");
                body.AddAttribute(29, "class", "dgTileCardBodySubText");
                body.AddContent(30, unit);
                body.CloseElement();

                body.OpenElement(31, "div");
                body.AddAttribute(32, "class", "dgTileCardFooterText");
                body.AddContent(33, price);
                body.CloseElement();

                // Closes the button, the right-hand div and the container div, in that order.
                body.CloseElement();
                body.CloseElement();
                body.CloseElement();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    };

    private async Task ItemClicked(RegisterDataGridTileItem item)
    {
        await OnItemClicked.InvokeAsync(item);

        // The discard starts removeFocus without awaiting it, so this method finishes without
        // waiting for the JavaScript call. It is only reached after the parent's callback has
        // completed.
        _ = JS.InvokeVoidAsync("removeFocus");
    }

    private async Task InventoryClicked(RegisterDataGridTileItem item)
    {
        await OnInventoryClicked.InvokeAsync(item);

        _ = JS.InvokeVoidAsync("removeFocus");
    }
}
