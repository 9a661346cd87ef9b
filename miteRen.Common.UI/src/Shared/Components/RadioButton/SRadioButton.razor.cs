/*
 * A radio option that reads the selected value from the cascading SRadioButtonLayout group and
 * writes its own Value back into that group when changed.
 */
using Microsoft.AspNetCore.Components;

namespace miteRen.Common.UI.Shared.Components.RadioButton;

public partial class SRadioButton<T> : ComponentBase
{

    [CascadingParameter] public SRadioButtonLayout<T> Group { get; set; }

    [Parameter] public T Value { get; set; }

    [Parameter] public RenderFragment ChildContent { get; set; }

    /// <summary>
    /// Checked only inside a group whose value equals Value by the type's default equality, so an
    /// option outside a group is never checked.
    /// </summary>
    private bool IsChecked =>
        Group != null &&
        EqualityComparer<T>.Default.Equals(Group.Value, Value);

    private Task OnChanged(ChangeEventArgs _)
    {
        // Outside a group a change does nothing and returns a completed task.
        return Group?.SetValue(Value) ?? Task.CompletedTask;
    }
}
