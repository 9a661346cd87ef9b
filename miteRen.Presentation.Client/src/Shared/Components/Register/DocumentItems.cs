/*
 * Declares a BaseComponent subclass whose render method adds nothing, so it produces no output.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components.Common;

namespace miteRen.Presentation.Client.Shared.Components.Register;

public class DocumentItems : BaseComponent
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
    }
}
