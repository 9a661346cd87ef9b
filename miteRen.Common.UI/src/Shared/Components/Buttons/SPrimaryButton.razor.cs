/*
 * Button that keeps SButtonBase's rendering unchanged and only supplies the "s-primary-button" CSS
 * class through GetBaseClass.
 */
namespace miteRen.Common.UI.Shared.Components.Buttons;

public class SPrimaryButton : SButtonBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        base.BuildRenderTree(__builder);
    }
    public override string GetBaseClass() {
        return "s-primary-button";
    }
}
