/*
 * Routes /PosHardware to a page that renders nothing but one PosHardwareComponent, passing it no
 * parameters.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Presentation.Client.Shared.Components.Print;


namespace miteRen.Presentation.Client.Pages;

[Route( "/PosHardware" )]
public partial class PosHardware : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PosHardwareComponent>(0);
        builder.CloseComponent();
    }
}
