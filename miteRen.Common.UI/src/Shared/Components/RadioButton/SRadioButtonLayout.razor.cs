/*
 * Holds the selected value for a group of radio options and reports changes through ValueChanged,
 * so a parent can two-way bind it.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components.RadioButton;

public partial class SRadioButtonLayout<T> : ComponentBase
{

    [Parameter] public RenderFragment ChildContent { get; set; }

    [Parameter] public T Value { get; set; }

    [Parameter] public EventCallback<T> ValueChanged { get; set; }

    public async Task SetValue(T value)
    {
        // Reselecting the current value raises no ValueChanged.
        if (!EqualityComparer<T>.Default.Equals(Value, value))
        {
            Value = value;
            await ValueChanged.InvokeAsync(value);
        }
    }
}
