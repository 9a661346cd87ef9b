/*
 * Shows a Telerik dialog with a radio list of cultures from ICultureRepository and reports the
 * chosen culture name to the host through OnLanguageSelected. A caller opens and closes it with
 * ShowDialog and HideDialog, which flip LanguageDialogVisible and queue a re-render. The radio
 * group writes the pick into SelectedLanguage, and the dialog's primary button calls
 * SelectLanguage, which closes the dialog and passes that name on. Nothing here changes the
 * culture itself; applying the name is left to whoever handles the callback.
 */
using System.Globalization;
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Localization.Shared.DTO;
using miteRen.Common.Localization.Shared.Interfaces;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.CultureSelector;

public class CultureSelectorComponent:ComponentBase
{
    [Inject]
    private CommonLocalizer Loc { get;  set; } = default!;
    [Inject]
    private ICultureRepository culture { get; set; }
    [Inject]
    private NavigationManager navigationManager { get; set; }
    /// <summary>
    /// Starts as the name of the culture current when the component is constructed, e.g. "de-DE",
    /// so the matching radio item is preselected; it is not a parameter, so a parent cannot reset
    /// it.
    /// </summary>
    public string SelectedLanguage { get; set; } = System.Globalization.CultureInfo.CurrentCulture.Name ;
    [Parameter]
    public EventCallback<string> OnLanguageSelected { get; set; }

    public bool LanguageDialogVisible { get; set; }

    /// <summary>
    /// StateHasChanged is run through InvokeAsync so this can be called from outside the renderer's
    /// synchronization context; the dialog appears on the next render.
    /// </summary>
    public Task ShowDialog()
    {
        LanguageDialogVisible = true;
        return InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Mirrors ShowDialog; it closes without reporting any selection.
    /// </summary>
    public Task HideDialog()
    {
        LanguageDialogVisible = false;
        return InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Only the flag is cleared, with no StateHasChanged: the dialog button's click callback
    /// targets this component, so Blazor re-renders it after the returned task finishes and the
    /// dialog closes then. The host gets the name, e.g. "fr-FR", even when it equals the culture
    /// already in use.
    /// </summary>
    public Task SelectLanguage()
    {
        LanguageDialogVisible = false;
        return OnLanguageSelected.InvokeAsync(SelectedLanguage);
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<TelerikDialog>(0);
        __builder.AddComponentParameter(1, "Title", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.Loc.GetCultureSelectorChangeLanguage(Array.Empty<object>())));
        __builder.AddComponentParameter(2, "Visible", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(this.LanguageDialogVisible));
        // Two-way binding for Visible: when the dialog changes its own visibility, the lambda
        // writes the new value back so the flag matches what is shown.
        __builder.AddComponentParameter(3, "VisibleChanged", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<bool>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<bool>(this, __value => this.LanguageDialogVisible = __value, this.LanguageDialogVisible))));
        __builder.AddAttribute(4, "DialogContent", (Microsoft.AspNetCore.Components.RenderFragment) ((__builder2) => {
            __builder2.OpenComponent<TelerikRadioGroup<CultureDto, string>>(5);
            // The culture list is fetched again on every render of the dialog content; TextField
            // and ValueField name CultureDto properties, so DisplayName is shown and Name becomes
            // the bound string value.
            __builder2.AddComponentParameter(6, "Data", this.culture.GetCultureList());
            __builder2.AddComponentParameter(7, "TextField", "DisplayName");
            __builder2.AddComponentParameter(8, "ValueField", "Name");
            __builder2.AddComponentParameter(9, "Value", this.SelectedLanguage);
            // ValueChanged and ValueExpression make a two-way binding on SelectedLanguage; picking
            // an item only updates the property, and nothing reaches the host until the button is
            // pressed.
            __builder2.AddComponentParameter(10, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>(this, __value => this.SelectedLanguage = __value, this.SelectedLanguage)));
            __builder2.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>) (() => this.SelectedLanguage));
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(12, "DialogButtons", (Microsoft.AspNetCore.Components.RenderFragment) ((__builder2) => {
            __builder2.OpenComponent<TelerikButton>(13);
            __builder2.AddComponentParameter(14, "ThemeColor", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("primary"));
            __builder2.AddComponentParameter(15, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.EventCallback<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Func<Task>(async () => { await this.SelectLanguage(); }))));
            // The button caption reuses the same localized string as the dialog title.
            __builder2.AddAttribute(16, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment) ((__builder3) => __builder3.AddContent(17, this.Loc.GetCultureSelectorChangeLanguage(Array.Empty<object>()))));
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();
    }
}
