/*
 * Holds the callbacks and state that a flexible dialog shares with its content components, and
 * records component instances by position.
 */
using miteRen.Common.UI.Services.Dialog.Model;

namespace miteRen.Common.UI.Services.Dialog;

public class FlexibleDialogContext
{
    private readonly List<object> _componentInstances = [];

    /// <summary>
    /// OfType drops the null placeholders that SetComponentInstance pads with, so gaps are skipped.
    /// For example, after SetComponentInstance(2, x) on an empty list, this yields only x.
    /// </summary>
    internal IEnumerable<object> ComponentInstances => _componentInstances.OfType<object>();

    internal void SetComponentInstance(int index, object instance)
    {
        while (_componentInstances.Count <= index)
        {
            _componentInstances.Add(null!);
        }

        _componentInstances[index] = instance;
    }
    public Func<Task>? Close { get; set; }
    public Func<object?, Task>? SetResult { get; set; }
    public Action<bool>? SetBusy { get; set; }
    public Action<SDialogOptions>? UpdateOptions { get; set; }
    public Action? OnBackPressed { get; set; }
    /// <summary>
    /// Returns 0 until replaced.
    /// </summary>
    public Func<int> GetDialogStep { get; set; } = () => 0;
    public object? ComponentInstance { get; set; }
    public RenderFragmentWrapper? RenderFragmentWrapper { get; set; }
    public bool UsesContentSections { get; set; }
}
