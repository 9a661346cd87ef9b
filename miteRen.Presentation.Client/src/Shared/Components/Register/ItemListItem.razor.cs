/*
 * Renders one row of an item list: the name, the unit price with currency and measurement unit,
 * the current quantity between minus and plus buttons, and a context menu with a remove entry. The
 * component never changes the quantity itself. Each button, and the remove entry, only passes the
 * Item back to the parent through OnQuantityDown, OnQuantityUp or OnRemoveItemClicked. The
 * parent's changes show up when it re-renders this row. CSS classes follow the sign of
 * Item.Quantity, so negative, selected and untouched rows look different.
 */
namespace miteRen.Presentation.Client.Shared.Components.Register
{
    using GeneratedLocalization.miteRen.Common.Localization;
    using miteRen.Common.UI.Model;
    using miteRen.Common.UI.Shared.Components.Buttons;
    using miteRen.Presentation.Client.Model.Register;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using System.Threading.Tasks;

    public class ItemListItem : ComponentBase
    {
        /// <summary>
        /// Must be set before the first render, because BuildRenderTree reads its members without a
        /// null check.
        /// </summary>
        [Parameter, EditorRequired] public ItemListItemModel Item { get; set; }
        [Parameter] public EventCallback<ItemListItemModel> OnQuantityDown { get; set; }
        [Parameter] public EventCallback<ItemListItemModel> OnQuantityUp { get; set; }
        [Inject] public CommonLocalizer CommonLoc { get; set; }
        [Parameter] public EventCallback<ItemListItemModel> OnRemoveItemClicked { get; set; }
        /// <summary>
        /// Printed after the price exactly as given; the euro sign applies when the parent passes
        /// no value.
        /// </summary>
        [Parameter] public string Currency { get; set; } = "€";

        /// <summary>
        /// Rebuilt on every access, so the Remove text follows the current localization on each
        /// render. The Id must match the case in OnContextMenuItemClicked, or choosing the entry
        /// does nothing.
        /// </summary>
        private SContextMenuViewModel ContextMenuViewModel =>
            new SContextMenuViewModel
            {
                Items = new List<SContextMenuItemViewModel>(1)
                {
                    new SContextMenuItemViewModel
                    {
                        Id = "remove-item",
                        Text = CommonLoc.GetCommonTextRemove(),
                        Type = SContextMenuItemType.Danger,
                    }
                },
            };

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Maps the sign of the quantity to a class: -1 gives item-negative, 3 gives
            // item-selected, and 0 gives an empty string, which leaves a trailing space in the
            // class list.
            var quantityClass = Item.Quantity < 0 ? "item-negative" : Item.Quantity > 0 ? "item-selected" : "";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "item-list-item " + quantityClass);

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "item-info");
            builder.OpenElement(4, "div");
            // The name is highlighted for any quantity other than zero, whether negative or
            // positive.
            builder.AddAttribute(5, "class", "item-name " + (Item.Quantity != 0 ? "item-name-selected" : ""));
            builder.AddContent(6, Item.Name);
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "item-price");
            // A missing price prints as 0.00; a price of 2.5 with currency € and unit kg reads
            // 2.50 €/kg.
            builder.AddContent(10, Item.Price.GetValueOrDefault().ToString("0.00"));
            builder.AddContent(11, " ");
            builder.AddContent(12, Currency);
            builder.AddContent(13, "/");
            builder.AddContent(14, Item.MeasurementUnit);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "quantity-info");
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "item-quantity");

            builder.OpenComponent<SWhiteButton>(20);
            builder.AddComponentParameter(21, "Class", "s-round-button");
            builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnQuantityDownClicked));
            builder.AddAttribute(23, "ChildContent", (RenderFragment)(content => content.AddContent(24, "-")));
            builder.CloseComponent();

            builder.OpenElement(26, "span");
            builder.AddAttribute(27, "class", "item-quantity-text");
            // The quantity is shown as is, with no number format applied.
            builder.AddContent(28, Item.Quantity);
            builder.CloseElement();

            builder.OpenComponent<SPrimaryButton>(30);
            builder.AddComponentParameter(31, "Class", "s-round-button");
            builder.AddComponentParameter(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnQuantityUpClicked));
            builder.AddAttribute(33, "ChildContent", (RenderFragment)(content => content.AddContent(34, "+")));
            builder.CloseComponent();

            builder.OpenElement(36, "span");
            builder.AddAttribute(37, "class", "item-list-item-context-menu");
            builder.OpenComponent<SContextMenuButton>(38);
            builder.AddComponentParameter(39, "ContextMenuViewModel", ContextMenuViewModel);
            builder.AddComponentParameter(40, "OnContextMenuItemClicked", EventCallback.Factory.Create<SContextMenuItemViewModel>(this, OnContextMenuItemClicked));
            builder.AddComponentParameter(41, "Title", CommonLoc.GetCommonTextMore());
            builder.CloseComponent();
            builder.CloseElement();

            // These three calls close item-quantity, quantity-info and the outer item-list-item
            // div, in that order.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(43, "<style>\r\n    .item-list-item-context-menu {\r\n        flex: 0 0 40px;\r\n        width: 40px;\r\n        height: 40px;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Passes the whole Item to the parent, which decides how far to lower the quantity.
        /// </summary>
        private Task OnQuantityDownClicked() => OnQuantityDown.InvokeAsync(Item);

        private Task OnQuantityUpClicked() => OnQuantityUp.InvokeAsync(Item);

        /// <summary>
        /// Routes the chosen menu entry by its Id. "remove-item" raises OnRemoveItemClicked with
        /// this row's Item, and any other Id completes without doing anything.
        /// </summary>
        private Task OnContextMenuItemClicked(SContextMenuItemViewModel menuItem)
        {
            return menuItem.Id switch
            {
                "remove-item" => OnRemoveItemClicked.InvokeAsync(Item),
                _ => Task.CompletedTask,
            };
        }
    }
}
