using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace miteRen.Common.UI.Shared.Components.Toolbar;

/// <summary>
/// Overflow part of an SToolbar: its SToolbarItems sit in a menu that the anchor button opens
/// and closes. While a compound item is being edited the menu stays closed.
/// </summary>
public class SToolbarOverflow : ComponentBase
{
    [Parameter] public bool OpenCompoundEditModel { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    public bool IsOpen { get; private set; }

    protected override void OnParametersSet()
    {
        if (OpenCompoundEditModel)
        {
            IsOpen = false;
        }
    }

    /// <summary>
    /// Closes the menu after one of its items was chosen.
    /// </summary>
    public void Close()
    {
        IsOpen = false;
        StateHasChanged();
    }

    private void Toggle() => IsOpen = !IsOpen && !OpenCompoundEditModel;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "k-toolbar-item s-toolbar-overflow");
        builder.AddAttribute(2, "style", "position:relative;");
        builder.OpenElement(3, "button");
        builder.AddAttribute(4, "type", "button");
        builder.AddAttribute(5, "class", "k-button k-toolbar-overflow-button k-overflow-anchor");
        builder.AddAttribute(6, "disabled", OpenCompoundEditModel);
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create(this, Toggle));
        builder.AddContent(8, "⋮");
        builder.CloseElement();
        builder.OpenElement(9, "ul");
        builder.AddAttribute(10, "class", "k-menu-group k-popup");
        builder.AddAttribute(11, "style", "position:absolute;top:100%;right:0;z-index:100;" + (IsOpen ? "" : "display:none;"));
        builder.OpenComponent<CascadingValue<SToolbarOverflow>>(12);
        builder.AddComponentParameter(13, "Value", this);
        builder.AddComponentParameter(14, "IsFixed", true);
        builder.AddComponentParameter(15, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }
}
