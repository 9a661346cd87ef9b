/*
 * Renders a labelled text input: a clickable paragraph wraps a label span and an STextBox, and
 * most parameters, including Value and ValueChanged, are handed straight through to that STextBox.
 * On initialization the For expression is inspected once, and a RequiredAttribute on the bound
 * property makes the label show an asterisk. Clicks anywhere in the paragraph are reported through
 * FieldClick with this component as sender. Focus delegates to the inner STextBox captured during
 * rendering.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Utils;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace miteRen.Common.UI.Shared.Components.Controls;

public class SLabelTextBox : ComponentBase
{
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public EventCallback<(MouseEventArgs, ComponentBase)> FieldClick { get; set; }
    [Parameter] public EventCallback<object> OnEnterKeyDown { get; set; }
    [Parameter] public EventCallback OnFocusIn { get; set; }
    [Parameter] public bool ReadOnly { get; set; } = false;

    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it stays null until the first render has
    /// run.
    /// </summary>
    public STextBox TextBox { get; private set; }
    [Parameter] public EventCallback<ComponentBase> TextBoxRefChanged { get; set; }
    [Parameter] public Expression<Func<string>>? For { get; set; }
    [Parameter] public EventCallback OnSearchClicked { get; set; }

    private bool IsRequired { get; set; } = false;

    [Inject] private IJSRuntime JS { get; set; }

    [Parameter] public string Value { get; set; } = string.Empty;
    [Parameter] public string Label { get; set; } = string.Empty;
    [Parameter] public bool Enabled { get; set; } = true;
    /// <summary>
    /// Each instance gets a fresh UUID by default, which STextBox passes to the Telerik input and
    /// to its selectText call; a caller-supplied Id replaces it.
    /// </summary>
    [Parameter] public string Id { get; set; } = GuidHelper.GetUUID();
    [Parameter] public string Width { get; set; } = string.Empty;
    [Parameter] public string MaxWidth { get; set; } = string.Empty;
    [Parameter] public string PlaceHolder { get; set; } = string.Empty;
    [Parameter] public int DebounceDelay { get; set; } = 150;
    [Parameter] public string Class { get; set; } = string.Empty;
    [Parameter] public string FieldClass { get; set; } = string.Empty;
    [Parameter] public string LabelClass { get; set; } = string.Empty;
    [Parameter] public int MaxLength { get; set; } = int.MaxValue;
    [Parameter] public string ButtonClass { get; set; } = string.Empty;

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can match elements across renders; the
    /// asterisk keeps its own number 8 whether or not it is emitted.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "p");
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFieldClick));
        builder.AddAttribute(2, "class", "label-input " + Class);

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "input-label-container");
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "input-label " + LabelClass);
        builder.AddContent(7, Label);
        if (IsRequired)
        {
            builder.AddMarkupContent(8, "<span class=\"field-required\">*</span>");
        }
        builder.AddMarkupContent(9, "<div class=\"input-background\"></div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(10, "\r\n    ");

        builder.OpenComponent<STextBox>(11);
        builder.AddComponentParameter(12, "Value", Value);
        builder.AddComponentParameter(13, "ValueChanged", ValueChanged);
        builder.AddComponentParameter(14, "ReadOnly", ReadOnly);
        builder.AddComponentParameter(15, "Enabled", Enabled);
        builder.AddComponentParameter(16, "OnEnterKeyDown", OnEnterKeyDown);
        builder.AddComponentParameter(17, "OnFocusIn", OnFocusIn);
        builder.AddComponentParameter(18, "Id", Id);
        builder.AddComponentParameter(19, "Width", Width);
        builder.AddComponentParameter(20, "MaxWidth", MaxWidth);
        builder.AddComponentParameter(21, "PlaceHolder", PlaceHolder);
        builder.AddComponentParameter(22, "DebounceDelay", DebounceDelay);
        builder.AddComponentParameter(23, "Class", FieldClass);
        builder.AddComponentParameter(24, "MaxLength", MaxLength);
        builder.AddComponentParameter(25, "OnSearchClicked", OnSearchClicked);
        builder.AddComponentParameter(26, "ButtonClass", ButtonClass);
        // Stores the child instance so Focus can reach it.
        builder.AddComponentReferenceCapture(27, value => TextBox = (STextBox)value);
        builder.CloseComponent();

        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // Only a direct property access such as () => model.Name yields a PropertyInfo; a field or
        // a method call leaves memberInfo null and the asterisk hidden. The check runs once, so a
        // later change of For is not reflected.
        if (For != null)
        {
            var memberExpression = For.Body as MemberExpression;
            var memberInfo = memberExpression?.Member as PropertyInfo;
            var requiredAttribute = memberInfo?.GetCustomAttribute<RequiredAttribute>();
            if (requiredAttribute != null)
            {
                IsRequired = true;
            }
        }
    }

    private Task OnFieldClick(MouseEventArgs args)
    {
        // Passes the mouse event together with this component, so a shared handler can tell which
        // field was clicked.
        return FieldClick.InvokeAsync((args, this));
    }

    /// <summary>
    /// Must be called after the first render; before that TextBox is null.
    /// </summary>
    public Task Focus()
    {
        return TextBox.Focus();
    }
}
