/*
 * Renders a button that toggles full-screen mode through the page service. It uses a flat or a
 * base button depending on Flat. Its icon, compress or expand, comes from the full-screen state
 * read at render time, and sizing styles are appended after the button.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Presentation.Client.Services.Page;

namespace miteRen.Presentation.Client.Shared.Components;
public class FullScreenButton : ComponentBase
{
    private const string Styles = @"<style>
    .FullScreenButton {
        width: 30px;
        height: 30px;
        min-height: unset !important;
    }

    .mobile .FullScreenButton {
        width: 40px;
        height: 40px;
    }
</style>";

    [Inject]
    private IPageService PageService { get; set; } = default!;

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public bool Flat { get; set; } = false;

    [Parameter]
    public bool Round { get; set; } = false;

    public void OnFullScreenToggleClicked()
    {
        PageService.ToggleFullScreen();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The component type is chosen per render. Changing Flat swaps the type at the same
        // sequence, so the renderer replaces the button instead of updating it.
        builder.OpenComponent(0, Flat ? typeof(SFlatButton) : typeof(SButtonBase));
        builder.AddComponentParameter(1, "Round", Round);
        // The FullScreenButton class always comes first so the sizing styles apply. For example,
        // Class "Big" gives "FullScreenButton Big", and an empty Class leaves a trailing space.
        builder.AddComponentParameter(2, "Class", "FullScreenButton " + Class);
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFullScreenToggleClicked));
        builder.AddComponentParameter(4, "Title", Title);
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(6, "img");
            // The state is read each time this fragment renders. Because the click callback is
            // bound to this component, the component re-renders after the toggle and the icon is
            // refreshed.
            content.AddAttribute(7, "src", PageService.IsFullScreen()
                ? "_content/miteRen.Common.UI/ico/compress.svg"
                : "_content/miteRen.Common.UI/ico/expand.svg");
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(8, Styles);
    }
}
