/*
 * Renders a flat button with a translate icon. A click hands the host's OnLanguageSelected
 * callback to the injected CultureSelectorDialogService and then asks that service to run its
 * language change. The button keeps no state of its own: Class and Title pass straight to the
 * SFlatButton, and its only link to the dialog is the callback property it writes on the service
 * before each call.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Services.CultureSelector;
using miteRen.Common.UI.Shared.Components.Buttons;

namespace miteRen.Common.UI.Shared.Components.CultureSelector;

public class CultureSelectorButton:ComponentBase
{
    /// <summary>
    /// Whichever service instance the container supplies holds the callback, not this button, so
    /// the value written there outlives the click that wrote it.
    /// </summary>
    [Inject]
    private CultureSelectorDialogService cultureSelectorDialog { get; set; }

    [Parameter]
    public string Class { get; set; } = string.Empty;
    [Parameter]
    public string Title { get; set; } = string.Empty;
    [Parameter]
    public EventCallback<string> OnLanguageSelected { get; set; }

    public Task ChangeLanguage()
    {
        // The callback is assigned before the call so the service already holds this button's
        // callback when its ChangeLanguage starts.
        cultureSelectorDialog.OnLanguageSelected = OnLanguageSelected;
        return cultureSelectorDialog.ChangeLanguage();
    }
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // The integer arguments are render-tree sequence numbers; Blazor diffs by them, so each
        // must stay fixed for its call site and unique within this method.
        __builder.OpenComponent<SFlatButton>(0);
        // The lambda ignores the MouseEventArgs and awaits ChangeLanguage; the callback is created
        // with this component as receiver, so Blazor re-renders this button once the task
        // completes.
        __builder.AddComponentParameter(1, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Func<Task>(async () => {
                                                                                                                                                                                                                                                                                 await this.ChangeLanguage();
                                                                                                                                                                                                                                                             
                                                                                                                                                                                                                                                         
                                                                                                                                                                                                                                                                 }
            ))));
        __builder.AddComponentParameter(2, "Class", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Class));
        __builder.AddComponentParameter(3, "Title", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Title));
        // ChildContent is one static markup block, so the icon is the same on every render and
        // takes no input from parameters.
        __builder.AddAttribute(4, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment) ((__builder2) => {
            // The image path points into the static assets of the miteRen.Common.UI library, so
            // that package has to ship translate.svg.
            __builder2.AddMarkupContent(5, "<img src=\"_content/miteRen.Common.UI/ico/translate.svg\">");
        }));
        __builder.CloseComponent();
    }
}
