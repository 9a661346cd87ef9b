/*
 * Wraps a TelerikTextBox in a span that listens for key presses and focus, optionally followed by
 * a search icon and by style blocks chosen by InheritStyle and UnsetMargins. Edits from the
 * Telerik box go through ValueHasChanged, which updates Value locally before raising ValueChanged.
 * Enter or NumpadEnter raises OnEnterKeyDown after a short wait, and focusing in raises OnFocusIn
 * and then calls the selectText JavaScript function with the element Id, which OnInitialized fills
 * in when none was given.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.Utils;
using System;
using System.Threading.Tasks;
using Telerik.Blazor;
using Microsoft.JSInterop;

namespace miteRen.Common.UI.Shared.Components.Controls;

public class STextBox : ComponentBase
{
    /// <summary>
    /// Captured during rendering; Focus uses it and does nothing while it is still null.
    /// </summary>
    private TelerikTextBox CtrlRef;
    [Parameter] public bool PasswordMode { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter] public string? Id { get; set; }
    [Parameter] public string Value { get; set; }
    [Parameter] public string Width { get; set; } = string.Empty;
    [Parameter] public string MaxWidth { get; set; } = string.Empty;
    [Parameter] public string PlaceHolder { get; set; }
    [Parameter] public string? Title { get; set; }
    [Parameter] public int DebounceDelay { get; set; } = 150;
    [Parameter] public int MaxLength { get; set; } = int.MaxValue;
    [Parameter] public string Class { get; set; } = string.Empty;
    [Parameter] public bool ReadOnly { get; set; }

    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    [Parameter] public EventCallback<object> OnEnterKeyDown { get; set; }
    [Parameter] public EventCallback OnFocusIn { get; set; }
    /// <summary>
    /// Called after every render, not only the first, following a 250 ms delay.
    /// </summary>
    [Parameter] public Func<bool, Task> AfterRenderAsync { get; set; }
    [Parameter] public bool InheritStyle { get; set; } = false;
    [Parameter] public bool UnsetMargins { get; set; } = false;
    [Parameter] public EventCallback OnSearchClicked { get; set; }
    [Parameter] public string ButtonClass { get; set; } = string.Empty;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "span");
        // The span gets InheritClass only when InheritStyle is set; the style blocks below define
        // that class.
        builder.AddAttribute(1, "class", InheritStyle ? "InheritClass" : string.Empty);
        builder.AddAttribute(2, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, KeyHandlerNtb));
        builder.AddAttribute(3, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, FocusInHandler));
        // MaxWidth is applied to the wrapper, and the inherit-width class on the Telerik box lets
        // the inner input take the same limit through max-width: inherit.
        builder.AddAttribute(4, "style", "max-width:" + MaxWidth);

        builder.OpenComponent<TelerikTextBox>(5);
        builder.AddComponentParameter(6, "Id", Id);
        builder.AddComponentParameter(7, "Enabled", Enabled);
        builder.AddComponentParameter(8, "Class", "inherit-width " + Class);
        builder.AddComponentParameter(9, "Password", PasswordMode);
        builder.AddComponentParameter(10, "Value", Value);
        // Routed through ValueHasChanged rather than passing ValueChanged directly, so this
        // component's own Value stays current.
        builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, ValueHasChanged));
        builder.AddComponentParameter(12, "Placeholder", PlaceHolder);
        builder.AddComponentParameter(13, "Width", Width);
        builder.AddComponentParameter(14, "Title", Title);
        builder.AddComponentParameter(15, "AutoComplete", "off");
        builder.AddComponentParameter(16, "MaxLength", (int?)MaxLength);
        builder.AddComponentParameter(17, "ReadOnly", ReadOnly);
        builder.AddComponentParameter(18, "DebounceDelay", DebounceDelay);
        builder.AddComponentReferenceCapture(19, value => CtrlRef = (TelerikTextBox)value);
        builder.CloseComponent();

        builder.CloseElement();

        // The search icon appears only when a handler is bound and the box is editable, and it
        // sits after the wrapper span rather than inside it.
        if (OnSearchClicked.HasDelegate && !ReadOnly)
        {
            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "class", "k-textbox-suffix " + ButtonClass);
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSearchClicked));
            builder.AddMarkupContent(23, "<img src=\"_content/miteRen.Common.UI/ico/search.svg\">");
            builder.CloseElement();
        }

        // Each combination of the two flags emits at most one InheritClass rule, and none when
        // both are false. Style tags are not scoped, so a rule applies to every InheritClass
        // element on the page.
        if (InheritStyle && UnsetMargins)
        {
            builder.AddMarkupContent(24, "<style>\r\n        .InheritClass {\r\n            all: inherit;\r\n            margin-top: unset;\r\n            margin-bottom: unset;\r\n        }\r\n    </style>");
        }
        else if (InheritStyle && !UnsetMargins)
        {
            builder.AddMarkupContent(25, "<style>\r\n        .InheritClass {\r\n            all: inherit;\r\n        }\r\n    </style>");
        }
        else if (!InheritStyle && UnsetMargins)
        {
            builder.AddMarkupContent(26, "<style>\r\n        .InheritClass {\r\n            margin-top: unset;\r\n            margin-bottom: unset;\r\n        }\r\n    </style>");
        }

        builder.AddMarkupContent(27, "<style>\r\n    .inherit-width {\r\n        max-width: inherit;\r\n    }\r\n</style>");
    }

    public Task Focus()
    {
        return CtrlRef?.FocusAsync() ?? Task.CompletedTask;
    }

    private Task ValueHasChanged(string value)
    {
        // Storing the value first means a re-render before the parent feeds back Value still shows
        // what was typed.
        Value = value;

        return ValueChanged.InvokeAsync(Value);
    }

    [Inject]
    private IJSRuntime _js { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The generated Id gives the selectText call in FocusInHandler an element id to use.
        if (Id == null)
        {
            Id = "ctrl" + GuidHelper.GetUUID();
        }
    }

    async Task KeyHandlerNtb(KeyboardEventArgs e)
    {
        // The 200 ms wait exceeds the default 150 ms DebounceDelay; it runs before the key code is
        // checked, so every key press waits, not just Enter.
        await Task.Delay(200);

        if (e.Code != null)
        {
            if (e.Code.Equals("Enter") || e.Code.Equals("NumpadEnter"))
            {
                await OnEnterKeyDown.InvokeAsync(this);
            }
        }
    }

    async Task FocusInHandler(FocusEventArgs e)
    {
        if (OnFocusIn.HasDelegate)
        {
            await OnFocusIn.InvokeAsync(this);
        }

        // Runs on every focus-in, after OnFocusIn, with this control's Id and a true flag.
        await _js.InvokeVoidAsync("selectText", Id, true); ;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        await base.OnAfterRenderAsync(firstRender);

        if (AfterRenderAsync != null)
        {
            await Task.Delay(250);
            await AfterRenderAsync(firstRender);
        }
    }
}
