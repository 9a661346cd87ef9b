/*
 * SContextButton subclass that keeps the base rendering and overrides GetBaseClass to return the
 * CSS class "s-red-button".
 */
namespace miteRen.Common.UI.Shared.Components.Buttons;

public class SRedContextButton : SContextButton
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        base.BuildRenderTree(__builder);
    }
    public override string GetBaseClass()
    {
        return "s-red-button";
    }
}
