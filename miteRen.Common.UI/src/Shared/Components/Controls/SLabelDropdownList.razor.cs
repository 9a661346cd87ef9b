/*
 * Renders a labelled dropdown as one paragraph that holds a label row and an SDropDownList,
 * followed by an inline style block. The label row shows the label text, an optional required
 * asterisk and an optional info icon whose tooltip appears on hover or focus. Most parameters pass
 * straight to the child dropdown. Value changes go through OnValueChanged, which stores the new
 * value locally before raising ValueChanged. Clicks anywhere in the paragraph reach the host
 * through FieldClick, and Refresh reaches the child through the reference captured during
 * rendering.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using miteRen.Common.Utils;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.Controls
{
    /// <summary>
    /// Labelled wrapper around SDropDownList with an optional hover tooltip and required marker;
    /// IsRequired here is set by the host, not read from attributes.
    /// </summary>
    public class SLabelDropdownList<TItem, TValue> : ComponentBase
    {
        /// <summary>
        /// Sent with every instance regardless of whether Tooltip is set.
        /// </summary>
        private const string TooltipStyles =
            "<style>\r\n    .tooltip-icon {\r\n        margin-left: 6px;\r\n        font-size: 12px;\r\n        color: #666;\r\n        cursor: help;\r\n        user-select: none;\r\n    }\r\n\r\n"
            + "    .tooltip-container {\r\n        position: relative;\r\n        display: inline-flex;\r\n        align-items: center;\r\n    }\r\n\r\n"
            + "    .tooltip-content {\r\n        position: absolute;\r\n        top: 100%;\r\n        left: 50%;\r\n        transform: translateX(-50%) translateY(6px);\r\n        background: #222;\r\n        color: #fff;\r\n        padding: 6px 10px;\r\n        border-radius: 4px;\r\n        font-size: 12px;\r\n        white-space: nowrap;\r\n        opacity: 0;\r\n        pointer-events: none;\r\n        transition: opacity 0.15s ease;\r\n        z-index: 2000;\r\n    }\r\n\r\n"
            + "    .tooltip-container:hover .tooltip-content,\r\n    .tooltip-container:focus .tooltip-content {\r\n        opacity: 1;\r\n    }\r\n\r\n"
            + "    .tooltip-input-label {\r\n        text-align: center;\r\n        display: inline-block;\r\n        position: absolute;\r\n        top: 8px;\r\n        z-index: 1000;\r\n        background: rgba(0, 0, 0, 0);\r\n        left: 10px;\r\n        padding-left: 5px;\r\n        padding-right: 5px;\r\n        font-size: small;\r\n        line-height: 10px;\r\n        color: #4f4f4f;\r\n    }\r\n\r\n"
            + "    .tooltip-input-background-gray {\r\n        position: absolute;\r\n        width: 100%;\r\n        height: 1px;\r\n        background: #f5f5f5;\r\n        top: 12px;\r\n        left: 0;\r\n        z-index: -1;\r\n    }\r\n</style>";

        /// <summary>
        /// Defaults to an empty list, so the child gets a list when the host sets no Data; a host
        /// that passes null explicitly overrides this default.
        /// </summary>
        [Parameter]
        public List<TItem> Data { get; set; } = new();

        [Parameter]
        public TValue Value { get; set; }

        [Parameter]
        public EventCallback<TValue> ValueChanged { get; set; }

        [Parameter]
        public string Label { get; set; } = string.Empty;

        [Parameter]
        public string ValueField { get; set; } = string.Empty;

        [Parameter]
        public string TextField { get; set; } = string.Empty;

        [Parameter]
        public EventCallback<(MouseEventArgs, ComponentBase)> FieldClick { get; set; }

        [Parameter]
        public EventCallback<object> OnEnterKeyDown { get; set; }

        [Parameter]
        public string Class { get; set; } = string.Empty;

        [Parameter]
        public string FieldClass { get; set; } = string.Empty;

        [Parameter]
        public string LabelClass { get; set; } = string.Empty;

        [Parameter]
        public string PopupClass { get; set; } = string.Empty;

        /// <summary>
        /// The initializer runs once per instance at construction, so an instance without an
        /// explicit Id keeps the same GuidHelper.GetUUID() value across renders; it is forwarded as
        /// the dropdown's Id.
        /// </summary>
        [Parameter]
        public string Id { get; set; } = GuidHelper.GetUUID();

        /// <summary>
        /// Passed as Height to the popup settings fragment below, so the popup is sized by its
        /// content unless the host sets a height.
        /// </summary>
        [Parameter]
        public string PopupHeight { get; set; } = "auto";

        [Parameter]
        public bool Enabled { get; set; } = true;

        [Parameter]
        public string Width { get; set; } = string.Empty;

        [Parameter]
        public string DefaultText { get; set; } = string.Empty;

        [Parameter]
        public EventCallback<object> OnChange { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        [Parameter]
        public EventCallback<ComponentBase> TextBoxRefChanged { get; set; }

        /// <summary>
        /// Null, empty and whitespace-only values all count as no tooltip, because every check on
        /// this property uses IsNullOrWhiteSpace.
        /// </summary>
        [Parameter]
        public string Tooltip { get; set; } = string.Empty;

        [Parameter]
        public bool IsRequired { get; set; }

        public SDropDownList<TItem, TValue> DropDownList { get; private set; }

        /// <summary>
        /// A tooltip switches to label classes whose positioning leaves room for the inline info
        /// icon.
        /// </summary>
        private string CssClass =>
            string.IsNullOrWhiteSpace(Tooltip)
                ? "input-label"
                : "tooltip-input-label";

        /// <summary>
        /// Makes the same test as CssClass, so the label and its background always switch together;
        /// for example, Tooltip "Info" yields tooltip-input-label with
        /// tooltip-input-background-gray, and both are defined in TooltipStyles.
        /// </summary>
        private string BackgroundCssClass =>
            string.IsNullOrWhiteSpace(Tooltip)
                ? "input-background-gray"
                : "tooltip-input-background-gray";

        [Inject] IJSRuntime JS { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "p");
            // Class is appended after a space; with the default empty Class the result is
            // "label-input " with a harmless trailing space.
            builder.AddAttribute(1, "class", "label-input " + Class);
            // Sequence numbers only need to be unique and stable, so 39 can sit here. Attributes
            // must be added before the element's first child frame, which is why this line comes
            // before the children. The handler passes this component as the second tuple item.
            builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => FieldClick.InvokeAsync((args, this))));

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "input-label-container");
            builder.OpenElement(4, "span");
            // For example, with no tooltip and LabelClass "bold" the span class is "input-label
            // bold".
            builder.AddAttribute(5, "class", CssClass + " " + LabelClass);
            builder.AddContent(6, Label);
            // The asterisk is rendered inside the label span, after the label text and before the
            // tooltip icon.
            if (IsRequired)
            {
                builder.AddMarkupContent(7, "<span class=\"field-required\">*</span>");
            }
            if (!string.IsNullOrWhiteSpace(Tooltip))
            {
                builder.OpenElement(8, "span");
                builder.AddAttribute(9, "class", "tooltip-icon tooltip-container");
                // tabindex makes the icon focusable so the tooltip also shows on keyboard focus
                // through the :focus rule.
                builder.AddAttribute(10, "tabindex", "0");
                // Gives assistive technology the tooltip text as the icon's accessible name, since
                // the visible text stays hidden until hover or focus.
                builder.AddAttribute(11, "aria-label", Tooltip);
                // The path points to a static asset served under this library's _content folder.
                builder.AddMarkupContent(12, "<img src=\"_content/miteRen.Common.UI/ico/info.svg\" height=\"16px\" width=\"16px\">\r\n                    ");
                builder.OpenElement(13, "span");
                builder.AddAttribute(14, "class", "tooltip-content");
                builder.AddContent(15, Tooltip);
                builder.CloseElement();
                builder.CloseElement();
            }
            // The background div is a sibling of the label span inside the container, and its
            // class follows BackgroundCssClass.
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", BackgroundCssClass);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(18, "\r\n\r\n    ");

            builder.OpenComponent<SDropDownList<TItem, TValue>>(19);
            builder.AddComponentParameter(20, "Data", Data);
            // Each render passes the current Value. When the host re-renders this component, the
            // host's value replaces any value stored by OnValueChanged.
            builder.AddComponentParameter(21, "Value", Value);
            // Changes pass through OnValueChanged so the local Value stays current before the host
            // is notified.
            builder.AddComponentParameter(22, "ValueChanged", EventCallback.Factory.Create<TValue>(this, OnValueChanged));
            builder.AddComponentParameter(23, "ReadOnly", ReadOnly);
            builder.AddComponentParameter(24, "Id", Id);
            builder.AddComponentParameter(25, "ValueField", ValueField);
            builder.AddComponentParameter(26, "TextField", TextField);
            // OnChange is forwarded as a new callback bound to this component, so the host's
            // handler runs with this component as the re-render target.
            builder.AddComponentParameter(27, "OnChange", EventCallback.Factory.Create<object>(this, OnChange));
            builder.AddComponentParameter(28, "Enabled", Enabled);
            builder.AddComponentParameter(29, "Width", Width);
            builder.AddComponentParameter(30, "DefaultText", DefaultText);
            // FieldClass styles the child dropdown, while Class styles the outer paragraph.
            builder.AddComponentParameter(31, "Class", FieldClass);
            // AddAttribute instead of AddComponentParameter because the child receives this as a
            // render fragment for the popup settings.
            builder.AddAttribute(32, "DropDownListSettings", (RenderFragment)(settingsBuilder =>
            {
                // PopupHeight and PopupClass reach the popup only through this settings component,
                // not as direct dropdown parameters.
                settingsBuilder.OpenComponent<DropDownListPopupSettings>(33);
                settingsBuilder.AddComponentParameter(34, "Height", PopupHeight);
                settingsBuilder.AddComponentParameter(35, "Class", PopupClass);
                settingsBuilder.CloseComponent();
            }));
            // DropDownList is null until after the first render, so Refresh must not be called
            // earlier.
            builder.AddComponentReferenceCapture(36, reference => DropDownList = (SDropDownList<TItem, TValue>)reference);
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddMarkupContent(37, "\r\n\r\n\r\n");
            // Added after the paragraph closes, so the style block is a sibling of the paragraph
            // rather than part of it.
            builder.AddMarkupContent(38, TooltipStyles);
        }

        /// <summary>
        /// Setting Value locally keeps the shown selection even when the host handles ValueChanged
        /// without passing the value back.
        /// </summary>
        private Task OnValueChanged(TValue value)
        {
            Value = value;
            // The returned task is the host's handler. Because the callback was created with this
            // component as receiver, this component re-renders after the task completes and shows
            // the stored Value.
            return ValueChanged.InvokeAsync(value);
        }

        public void Refresh()
        {
            // Acts on the child instance captured by the most recent render.
            DropDownList.Refresh();
        }
    }
}
