/*
 * Renders a home-icon primary button that navigates the app to "/home", followed by an inline
 * style that caps the button at 40 pixels square.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Shared.Components.Buttons;
using Telerik.FontIcons;

namespace miteRen.Presentation.Client.Shared.Components;

public class GoToRootButton : AppContextBase
{
    protected void GoToRoot()
    {
        // This neither forces a full page reload nor replaces the current history entry, so the
        // browser's Back button returns to this page.
        Navigation.NavigateTo("/home", false, false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<SPrimaryButton>(0);
        builder.AddComponentParameter(1, "Class", "btn-max-width");
        // Wrapping GoToRoot in an EventCallback bound to this component makes the component
        // re-render after the click handler runs.
        builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { GoToRoot(); }));
        builder.AddComponentParameter(3, "Icon", FontIcon.Home);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n\r\n");
        builder.AddMarkupContent(5, "<style>\r\n    .btn-max-width{\r\n        max-width: 40px;\r\n        max-height: 40px;\r\n    }\r\n</style>");
    }
}
