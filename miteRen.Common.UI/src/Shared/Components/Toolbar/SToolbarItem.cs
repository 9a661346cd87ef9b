using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common.Enumerations;

namespace miteRen.Common.UI.Shared.Components.Toolbar;

/// <summary>
/// One entry of a toolbar or of its overflow menu: a button (the child content, whose OnClick is
/// the item's action) or a spacer. An ActionDefinition inside names the item's PosActionId.
/// Choosing an entry of an overflow menu closes the menu.
/// </summary>
public class SToolbarItem : ComponentBase
{
    [CascadingParameter] public SToolbarOverflow? Overflow { get; set; }
    [Parameter] public ToolBarItemType Type { get; set; } = ToolBarItemType.Button;
    [Parameter] public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Set by the item's ActionDefinition.
    /// </summary>
    public PosActionId? ActionId { get; internal set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var tag = Overflow != null ? "li" : "div";
        builder.OpenElement(0, tag);
        if (Type == ToolBarItemType.Spacer)
        {
            builder.AddAttribute(1, "class", "k-spacer");
            builder.CloseElement();
            return;
        }

        builder.AddAttribute(2, "class", Overflow != null ? "k-item k-menu-item" : "k-toolbar-item");
        if (Overflow != null)
        {
            // The entry's button runs its own OnClick first; the click then reaches the entry.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, Overflow.Close));
        }

        builder.OpenComponent<CascadingValue<SToolbarItem>>(4);
        builder.AddComponentParameter(5, "Value", this);
        builder.AddComponentParameter(6, "IsFixed", true);
        builder.AddComponentParameter(7, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
    }
}
