/*
 * Subclass of TelerikSplitButton that renders through the base component unchanged and adds
 * nothing else.
 */
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.Buttons;

public class SSplitButton : TelerikSplitButton
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        base.BuildRenderTree(__builder);
    }
}
