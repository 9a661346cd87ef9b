/*
 * Button that renders as SButtonBase does, styled by the classes "s-fab-button s-red-button" from
 * GetBaseClass.
 */
namespace miteRen.Common.UI.Shared.Components.Buttons;

public class SRedFab : SButtonBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder) {
        base.BuildRenderTree(__builder);
    }
    public override string GetBaseClass() {
        return "s-fab-button s-red-button";
    }
}
