/*
 * Renders a bare radio list of cultures, with no dialog around it, and keeps the chosen culture
 * name in SelectedLanguage. A change is pushed out through both the OnSelectedLanguageChanged
 * callback and the SelectedLanguageChanged action. The value can also be pulled later through
 * GetComponentData, which this class provides as an IComponentDataProvider.
 */
using System.Threading;
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Interfaces;
using miteRen.Common.Localization.Shared.DTO;
using miteRen.Common.Localization.Shared.Interfaces;
using miteRen.Common.Models;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.CultureSelector;

public class CultureSelectorContent:ComponentBase,IComponentDataProvider
{
    [Inject]
    private CommonLocalizer Loc { get;  set; } = default!;
    [Inject]
    private ICultureRepository culture { get; set; }
    [Parameter]
    public string SelectedLanguage { get; set;} = Thread.CurrentThread.CurrentUICulture.Name;
    [Parameter] public EventCallback<string> OnSelectedLanguageChanged { get; set; }
    public Action<string> SelectedLanguageChanged { get; set; }


    private async Task OnChangeHandler(object newValue)
    {
        // OnChange delivers the value as object; the ?? keeps SelectedLanguage non-null, while
        // both notifications receive stringValue as converted.
        var stringValue = Convert.ToString(newValue);
        SelectedLanguage = stringValue ?? "";
        // The EventCallback is awaited before the plain action runs, so if it throws, the action
        // is not invoked.
        await OnSelectedLanguageChanged.InvokeAsync(stringValue);
        SelectedLanguageChanged?.Invoke(stringValue);

    }

    /// <summary>
    /// Wraps the current name with Result&lt;string&gt;.SuccessAsync and returns it typed as
    /// object.
    /// </summary>
    public async Task<object> GetComponentData()
    {
        return await Result<string>.SuccessAsync(SelectedLanguage);
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<TelerikRadioGroup<CultureDto, string>>(0);
        __builder.AddComponentParameter(1, "Data", this.culture.GetCultureList());
        __builder.AddComponentParameter(2, "TextField", "DisplayName");
        __builder.AddComponentParameter(3, "ValueField", "Name");
        // OnChange and ValueChanged are both wired, so a pick updates SelectedLanguage through the
        // binding and also runs OnChangeHandler.
        __builder.AddComponentParameter(4, "OnChange", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<object>(this, OnChangeHandler));
        __builder.AddComponentParameter(5, "Value", this.SelectedLanguage);
        __builder.AddComponentParameter(6, "ValueChanged", global::Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback<string>(this, __value => this.SelectedLanguage = __value, this.SelectedLanguage)));
        __builder.AddComponentParameter(7, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>) (() => this.SelectedLanguage));
        __builder.CloseComponent();
    }
}
