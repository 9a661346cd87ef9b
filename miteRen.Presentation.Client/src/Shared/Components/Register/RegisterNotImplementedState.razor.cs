/*
 * Renders a placeholder for a registration state with no real content: a full-width left pane
 * whose middle row shows a localized "not implemented" title, with a menu button before it that
 * raises the parent's navigation callback. The tree is built by hand through three nested builder
 * methods.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Presentation.Client.Services;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using LeftRightLayout = miteRen.Common.UI.Shared.Layout.LeftRightLayout.LeftRightLayout;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class RegisterNotImplementedState : ComponentBase
{
    [Parameter] public EventCallback OnNavigationClicked { get; set; }

    [Inject] private LayoutService LayoutService { get; set; }
    [Inject] private ClientLocalizer Loc { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<LeftRightLayout>(0);
        // The left pane takes the whole width and no right content is passed.
        builder.AddComponentParameter(1, "LeftWidthPercent", 100m);
        builder.AddAttribute(2, "LeftContent", (RenderFragment)BuildLeftContent);
        builder.CloseComponent();
    }

    private void BuildLeftContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RegisterLayoutLeft>(3);
        builder.AddComponentParameter(4, "LayoutHeight", "calc(100vh / var(--zoom))");
        // Empty fragments leave rows one and three blank.
        builder.AddAttribute(5, "Row1", (RenderFragment)(_ => { }));
        builder.AddAttribute(6, "Row2", (RenderFragment)BuildNavigationRow);
        builder.AddAttribute(15, "Row3", (RenderFragment)(_ => { }));
        builder.CloseComponent();
    }

    private void BuildNavigationRow(RenderTreeBuilder builder)
    {
        // The menu button appears only while the layout mode holds its type's default value;
        // otherwise only the title renders.
        if (LayoutService.Mode == default)
        {
            builder.OpenComponent<SFlatButton>(7);
            builder.AddComponentParameter(8, "Class", "btn-menu");
            // The button's mouse-event callback forwards to the parent's parameterless handler,
            // dropping the event arguments.
            builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNavigationClicked));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(content =>
                content.AddMarkupContent(11, "<img src=\"_content/miteRen.Common.UI/ico/burger-menu.svg\" class=\"menu-button-icon\">")));
            builder.CloseComponent();
        }

        builder.OpenElement(12, "span");
        builder.AddAttribute(13, "class", "navigationTitle");
        builder.AddContent(14, Loc.GetStateNotImplemented());
        builder.CloseElement();
    }
}
