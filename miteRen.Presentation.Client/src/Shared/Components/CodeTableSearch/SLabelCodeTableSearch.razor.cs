/*
 * Wraps SCodeTableSearch in a paragraph with a floating label and passes every parameter except
 * Label and FieldClick straight through. A click anywhere in the paragraph is forwarded to
 * FieldClick with this wrapper as sender. The inner component's reference is captured during
 * rendering, so SetValue and SetValueByKey can delegate to it; before the first render both do
 * nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace miteRen.Presentation.Client.Shared.Components.CodeTableSearch;

public class SLabelCodeTableSearch<TEntity, TDto> : ComponentBase where TEntity : class where TDto : class
{
    private const string ComponentStyle = @"<style>
    .label-codetablesearch {
        position: relative;
        padding-top: 20px;
        margin-bottom: 5px;
    }

    .codetablesearch-label-container {
        width: 100%;
    }

    .codetablesearch-label {
        text-align: center;
        display: block;
        position: absolute;
        top: 14px;
        z-index: 1000;
        background: transparent;
        left: 10px;
        padding-left: 5px;
        padding-right: 5px;
        font-size: small;
        line-height: 10px;
        color: #4f4f4f;
    }

    .codetablesearch-background {
        position: absolute;
        width: 100%;
        height: 1px;
        background: white;
        top: 6px;
        left: 0;
        z-index: -1;
    }
</style>";

    [Parameter] public TDto? Value { get; set; }
    [Parameter] public EventCallback<TDto?> ValueChanged { get; set; }
    [Parameter] public bool SearchByDisplay { get; set; } = false;
    [Parameter] public bool ReadOnly { get; set; } = false;

    /// <summary>
    /// The tuple carries the mouse arguments and this wrapper, so one handler can tell which field
    /// was clicked.
    /// </summary>
    [Parameter]
    public EventCallback<(MouseEventArgs args, ComponentBase from)> FieldClick { get; set; }

    [Parameter] public string PlaceHolder { get; set; } = string.Empty;

    [Parameter] public string KeyField { get; set; } = string.Empty;
    [Parameter] public string EntityKeyField { get; set; } = string.Empty;

    [Parameter] public string DisplayField { get; set; } = string.Empty;

    [Parameter] public int WidthRatio { get; set; } = 50;//50% of the width will be the search input, 50% will be the display label

    [Parameter] public string KeyText { get; set; } = string.Empty;
    [Parameter] public string ValueText { get; set; } = string.Empty;

    [Parameter] public string Label { get; set; } = string.Empty;

    /// <summary>
    /// Assigned by the reference capture while rendering; null until the first render completes.
    /// </summary>
    private SCodeTableSearch<TEntity, TDto>? CodeTableSearch { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        // Blazor event handlers receive bubbled DOM events, so clicks inside the inner text boxes
        // and on the icon also reach OnFieldClick.
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFieldClick));
        builder.AddAttribute(2, "class", "label-codetablesearch");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "codetablesearch-label-container");
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "codetablesearch-label");
        builder.AddContent(7, Label);
        builder.AddMarkupContent(8, "<div class=\"codetablesearch-background\"></div>");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenComponent<SCodeTableSearch<TEntity, TDto>>(10);
        builder.AddComponentParameter(11, "PlaceHolder", PlaceHolder);
        // The inner component's ValueChanged goes straight to the parent, so this wrapper's Value
        // changes only when the parent re-renders it with a new value.
        builder.AddComponentParameter(12, "Value", Value);
        builder.AddComponentParameter(13, "KeyField", KeyField);
        builder.AddComponentParameter(14, "EntityKeyField", EntityKeyField);
        builder.AddComponentParameter(15, "DisplayField", DisplayField);
        builder.AddComponentParameter(16, "ValueChanged", ValueChanged);
        builder.AddComponentParameter(17, "WidthRatio", WidthRatio);
        builder.AddComponentParameter(18, "KeyText", KeyText);
        builder.AddComponentParameter(19, "ValueText", ValueText);
        builder.AddComponentParameter(20, "SearchByDisplay", SearchByDisplay);
        builder.AddComponentParameter(21, "ReadOnly", ReadOnly);
        // The cast is sound because the captured component is the SCodeTableSearch opened at
        // sequence 10.
        builder.AddComponentReferenceCapture(22, component => CodeTableSearch = (SCodeTableSearch<TEntity, TDto>)component);
        builder.CloseComponent();

        builder.CloseElement();

        builder.AddMarkupContent(24, ComponentStyle);
    }

    private Task OnFieldClick(MouseEventArgs args)
    {
        return FieldClick.InvokeAsync((args, this));
    }

    /// <summary>
    /// Sets the value of the TDto
    /// </summary>
    /// <remarks>
    /// The set method never makes calls to the code table search service, instead this should be used to directly set TDtos
    /// </remarks>
    /// <param name="val"></param>
    public void SetValue(TDto? val)
    {
        // Does nothing while CodeTableSearch is still null.
        CodeTableSearch?.SetValue(val);
    }

    /// <summary>
    /// Sets the value of the TDto by searching for the entity
    /// </summary>
    /// <param name="key"></param>
    public Task SetValueByKey(string key)
    {
        // Returns a completed task when no inner component exists yet, so awaiting callers never
        // await null.
        return CodeTableSearch?.SetValueByKey(key) ?? Task.CompletedTask;
    }
}
