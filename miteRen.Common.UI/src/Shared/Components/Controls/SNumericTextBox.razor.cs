/*
 * Extends the Telerik numeric text box so that, after base initialization, it forces no debounce,
 * autocomplete off and decimal input mode, then hands itself to OnElementInitialized.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components.Web;

namespace miteRen.Common.UI.Shared.Components.Controls;

public class SNumericTextBox<TItem> : TelerikNumericTextBox<TItem>
{
    [Parameter] public EventCallback<SNumericTextBox<TItem>> OnElementInitialized { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        DebounceDelay = 0;
        AutoComplete = "off";
        InputMode = "decimal";
        await OnElementInitialized.InvokeAsync(this);
    }
}
