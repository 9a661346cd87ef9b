/*
 * Wraps a generic SAutoComplete in a labelled paragraph, so pages get a caption and a click hook
 * around the lookup field. On each render, nearly every parameter is passed unchanged to the inner
 * SAutoComplete, including the value and selection callbacks. Two-way bindings are therefore
 * served by the inner component rather than by state held here. The inner instance is captured as
 * a reference while rendering, and the public SetById, SetByObject and Focus methods delegate to
 * it. Before the first render they do nothing and return a completed task.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using miteRen.Common.UI.Services.Dialog;
using miteRen.Common.Utils;

namespace miteRen.Common.UI.Shared.Components.Controls;

public class SLabelAutoComplete<T> : ComponentBase
{

    [Parameter] public string? Value { get; set; } = string.Empty;
    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    [Parameter]
    public EventCallback<(MouseEventArgs, ComponentBase)> FieldClick { get; set; }
    /// <summary>
    /// Sends the click together with this wrapper as sender, so one parent handler can tell which
    /// labelled field was clicked.
    /// </summary>
    private Task OnFieldClick(MouseEventArgs args) => FieldClick.InvokeAsync((args, this));

    [Parameter]
    public EventCallback<AutoCompleteReadEventArgs> OnRead { get; set; }

    [Parameter]
    public EventCallback OnSearchClicked { get; set; }

    [Inject]
    private ISDialogService DialogService { get; set; } = default!;

    [Parameter]
    public string? LabelClass { get; set; } = string.Empty;
    [Parameter]
    public string? Label { get; set; } = string.Empty;

    [Parameter]
    public string? Class { get; set; } = string.Empty;

    [Parameter]
    public string ValueField { get; set; } = "Value";

    [Parameter]
    public string IdField { get; set; } = "Id";

    [Parameter]
    public bool Enabled { get; set; } = true;

    [Parameter]
    public Func<T, string>? DisplayText { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; } = false;

    [Parameter]
    public bool Filterable { get; set; } = false;

    [Parameter]
    public StringFilterOperator FilterOperator { get; set; } = StringFilterOperator.Contains;

    [Parameter]
    public T? SelectedValue { get; set; }

    [Parameter]
    public EventCallback<T> SelectedValueChanged { get; set; }

    /// <summary>
    /// When SelectedValue is set, the text is read by reflection from the public property named by
    /// DisplayField. For example, with DisplayField "Name" and an item whose Name is "Blue", the
    /// result is "Blue". An empty or unknown DisplayField, or a null property value, gives an empty
    /// string. The text stored by the setter is returned only while SelectedValue is null.
    /// </summary>
    public string DisplayValue
    {
        get => SelectedValue == null ? displayValue :
                                typeof(T).GetProperty(DisplayField)?.GetValue(SelectedValue)?.ToString() ?? string.Empty;
        set => displayValue = value;
    }

    [Parameter]
    public string Id { get; set; } = GuidHelper.GetUUID();

    [Parameter]
    public string Width { get; set; } = string.Empty;

    [Parameter]
    public IEnumerable<T> Data { get; set; } = Array.Empty<T>();

    [Parameter]
    public Func<T, bool> DataFilter { get; set; } = item => true;

    [Parameter]
    public string DisplayField { get; set; } = string.Empty;

    [Parameter]
    public string Placeholder { get; set; } = string.Empty;

    [Parameter]
    public string ButtonClass { get; set; } = string.Empty;

    private string displayValue = string.Empty;

    // Reference to the underlying SAutoComplete so we can delegate commands without
    // requiring the parent page to reference the Telerik AutoComplete type directly.
    private SAutoComplete<T>? SAutoComplete { get; set; }

    // Public command methods — parent pages call these instead of touching SAutoComplete directly.

    public Task SetById(string Id) => SAutoComplete?.SetById(Id) ?? Task.CompletedTask;

    /// <summary>
    /// Each command uses ?. on the captured reference, so calling it before the component has
    /// rendered does nothing instead of throwing.
    /// </summary>
    public Task SetByObject(T obj) => SAutoComplete?.SetByObject(obj) ?? Task.CompletedTask;

    public Task Focus() => SAutoComplete?.FocusAsync() ?? Task.CompletedTask;

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor's diff can match each element and parameter
    /// across renders. Reordering or reusing them would make it rebuild or mismatch nodes.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFieldClick));
        // A null or empty Class still leaves the base label-input class, followed by a trailing
        // space.
        builder.AddAttribute(2, "class", "label-input " + Class);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "input-label-container");
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "input-label " + LabelClass);
        builder.AddContent(7, Label);
        builder.AddMarkupContent(8, "\r\n            <div class=\"input-background\"></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(9, "\r\n    ");

        // The child gets the current parameter values on every render of this wrapper, so a
        // changed Data or SelectedValue from the parent reaches it on the next render.
        builder.OpenComponent<SAutoComplete<T>>(10);
        builder.AddComponentParameter(11, "Data", Data);
        builder.AddComponentParameter(12, "DataFilter", DataFilter);
        builder.AddComponentParameter(13, "DisplayField", DisplayField);
        builder.AddComponentParameter(14, "DisplayText", DisplayText);
        builder.AddComponentParameter(15, "Filterable", Filterable);
        builder.AddComponentParameter(16, "FilterOperator", FilterOperator);
        builder.AddComponentParameter(17, "Id", Id);
        builder.AddComponentParameter(18, "OnRead", OnRead);
        builder.AddComponentParameter(19, "OnSearchClicked", OnSearchClicked);
        builder.AddComponentParameter(20, "ReadOnly", ReadOnly);
        builder.AddComponentParameter(21, "SelectedValue", SelectedValue);
        builder.AddComponentParameter(22, "SelectedValueChanged", SelectedValueChanged);
        builder.AddComponentParameter(23, "ValueChanged", ValueChanged);
        builder.AddComponentParameter(24, "ValueField", ValueField);
        builder.AddComponentParameter(25, "Width", Width);
        builder.AddComponentParameter(26, "IdField", IdField);
        builder.AddComponentParameter(27, "Value", Value);
        builder.AddComponentParameter(28, "Placeholder", Placeholder);
        builder.AddComponentParameter(29, "ButtonClass", ButtonClass);
        builder.AddComponentParameter(30, "Enabled", Enabled);
        // Runs once the child exists and keeps the reference current for the command methods
        // above.
        builder.AddComponentReferenceCapture(31, component => SAutoComplete = (SAutoComplete<T>)component);
        builder.CloseComponent();

        builder.CloseElement();
    }
}
