/*
 * Renders a portrait toolbar container with one SPortraitToolbarButton for each entry in
 * Model.ButtonModels, copying each model's class, style, icon and click handler onto the button.
 * Text and UsePrimaryColor are delegates called on every render, so labels and colour reflect the
 * state at that moment. The Floating flag only adds an extra class. The inline styles draw each
 * icon as a CSS mask tinted with the button's text colour.
 */
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Components;
using miteRen.Presentation.Client.Model;

namespace miteRen.Presentation.Client.Shared.Components.Toolbar;

public class SPortraitToolbar : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", GetToolbarClass());
        // Buttons carry no key, so when the list changes the diffing matches them by position.
        foreach (var button in Model.ButtonModels)
        {
            __builder.OpenComponent<SPortraitToolbarButton>(2);
            // The toolbar is the callback receiver, so it re-renders after a click and
            // re-evaluates each button's Text and UsePrimaryColor.
            __builder.AddComponentParameter(3, "OnClick", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, button.OnClick)));
            __builder.AddComponentParameter(4, "Class", (string)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(button.Class)));
            __builder.AddComponentParameter(5, "Style", (string)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(button.Style)));
            __builder.AddComponentParameter(6, "IconPath", (string)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(button.IconPath)));
            // Text() is called on each render rather than cached.
            __builder.AddComponentParameter(7, "Text", (string)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(button.Text())));
            __builder.AddComponentParameter(8, "UsePrimaryColor", (bool)(global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(button.UsePrimaryColor())));
            __builder.AddAttribute(9, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                // Any extra content from the button model is rendered after the button's icon and
                // text.
                __builder2.AddContent(10, button.ChildContent);
            }
            ));
            __builder.CloseComponent();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(11, "\r\n\r\n");
        // The icon span has background-color currentColor and takes its shape from the
        // --toolbar-btn-icon-url mask, so the primary or muted colour rules recolour the icon
        // together with the text.
        __builder.AddMarkupContent(12, "<style>\r\n    .portrait-layout .portrait-toolbar .toolbar-btn {\r\n        display: flex;\r\n        flex-direction: column;\r\n        gap: 4px;\r\n        min-width: 0;\r\n        font-size: 12px;\r\n        line-height: 16px;\r\n        font-weight: 400;\r\n    }\r\n\r\n    .portrait-toolbar .toolbar-btn .toolbar-btn-icon {\r\n        display: inline-block;\r\n        width: 24px;\r\n        height: 24px;\r\n        flex-shrink: 0;\r\n        background-color: currentColor;\r\n        -webkit-mask-image: var(--toolbar-btn-icon-url);\r\n        -webkit-mask-repeat: no-repeat;\r\n        -webkit-mask-position: center;\r\n        -webkit-mask-size: contain;\r\n        mask-image: var(--toolbar-btn-icon-url);\r\n        mask-repeat: no-repeat;\r\n        mask-position: center;\r\n        mask-size: contain;\r\n    }\r\n\r\n    .portrait-toolbar .toolbar-btn .toolbar-btn-text {\r\n        display: block;\r\n        width: 100%;\r\n        min-width: 0;\r\n        max-width: 100%;\r\n        overflow: hidden;\r\n        text-overflow: ellipsis;\r\n        white-space: nowrap;\r\n        font-weight: 400;\r\n    }\r\n\r\n    .portrait-toolbar .toolbar-btn.toolbar-btn-primary .toolbar-btn-icon,\r\n    .portrait-toolbar .toolbar-btn.toolbar-btn-primary .toolbar-btn-text {\r\n        color: #0072BC;\r\n    }\r\n\r\n    .portrait-toolbar .toolbar-btn.toolbar-btn-muted .toolbar-btn-icon,\r\n    .portrait-toolbar .toolbar-btn.toolbar-btn-muted .toolbar-btn-text {\r\n        color: #A4A6A7;\r\n    }\r\n</style>");
    }
    /// <summary>
    /// When Floating is true the result is "portrait-toolbar portrait-toolbar-floating", and
    /// otherwise it is just "portrait-toolbar".
    /// </summary>
    private string GetToolbarClass()
    {
        var classList = new StringBuilder("portrait-toolbar");
        if (Model.Floating)
            classList.Append(" portrait-toolbar-floating");

        return classList.ToString();
    }
    /// <summary>
    /// The default instance keeps Model non-null when a parent omits the parameter.
    /// </summary>
    [Parameter]
    public ToolbarModel Model { get; set; } = new ToolbarModel();
}
