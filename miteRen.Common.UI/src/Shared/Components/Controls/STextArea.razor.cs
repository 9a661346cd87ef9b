/*
 * Wraps the Telerik text area, appending after its markup a page-wide style that unsets the fixed
 * height of matching textareas, and turns autocomplete off once base initialization has run.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components.Web;

namespace miteRen.Common.UI.Shared.Components.Controls;

public class STextArea : TelerikTextArea
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        base.BuildRenderTree(builder);

        builder.AddMarkupContent(0, "<style>\r\n    .k-input.telerik-blazor.k-input-solid.k-rounded-md.k-input-md.k-textarea {\r\n        height: unset;\r\n    }\r\n\r\n\r\n</style>");
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        AutoComplete = "off";
    }
}
