/*
 * Renders two paragraphs of localized text for a save dialog body; it takes no parameters and
 * holds no state.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;


namespace miteRen.Presentation.Client.Shared.Components;
public class SaveViewDialogContent : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "p");
        __builder.AddContent(1, Loc.GetAdminPanelServiceModuleActionsViewEditModeSaveMode());
        __builder.CloseElement();

        __builder.AddMarkupContent(2, "\r\n");
        __builder.OpenElement(3, "p");
        __builder.AddContent(4, Loc.GetAdminPanelServiceModuleActionsViewEditModeExitAfterSave());
        __builder.CloseElement();
    }

    /// <summary>
    /// The localizer is injected before the first render, so BuildRenderTree can use it without a
    /// null check.
    /// </summary>
    [Inject]
    private ClientLocalizer Loc { get; set; } = default!;

}
