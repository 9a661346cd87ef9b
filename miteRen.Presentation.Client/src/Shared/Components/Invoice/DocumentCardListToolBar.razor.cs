/*
 * Renders a toolbar row that holds a search box and a white discard button, and passes their
 * events on to callbacks the parent supplies as parameters. Typing in the search box raises
 * SearchCallback with the text, and clicking the button raises DiscardAllCallback. The placeholder
 * and the button caption come from the text parameters. A style block follows the toolbar on every
 * render.
 */
using Microsoft.AspNetCore.Components;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Buttons;

namespace miteRen.Presentation.Client.Shared.Components.Invoice
{
    public class DocumentCardListToolBar : ComponentBase
    {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // The integer given with each builder call is a sequence number that Blazor uses to
            // diff renders. Each one must stay a fixed literal and must increase in source order,
            // or an update can rebuild or mismatch elements.
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "ToolbarContent");
            __builder.OpenComponent<SearchBox>(2);
            __builder.AddComponentParameter(3, "Placeholder", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this.SearchBoxText));
            __builder.AddComponentParameter(4, "Class", (object)"SearchBox");
            // The parent's callback is passed through as the box's value-changed handler, so each
            // new search string reaches the parent unchanged.
            __builder.AddComponentParameter(5, "OnValueChanged", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>((object)this, SearchCallback)));
            __builder.CloseComponent();
            __builder.AddMarkupContent(6, "\r\n    ");
            __builder.OpenComponent<SWhiteButton>(7);
            __builder.AddComponentParameter(8, "Class", (object)"ToolbarButton");
            // DiscardAllCallback takes no argument, so it is adapted to a mouse-event callback,
            // and the click's MouseEventArgs are not passed on to the parent.
            __builder.AddComponentParameter(9, "OnClick", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, DiscardAllCallback)));
            __builder.AddAttribute(10, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) =>
            {
                __builder2.OpenElement(11, "span");
                __builder2.AddAttribute(12, "class", "ButtonText");
                __builder2.AddContent(13, this.DiscardText);
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(14, "\r\n\r\n\r\n");
            // This is a plain style element in the page, so its rules apply to every element with
            // these class names, not only to this toolbar.
            __builder.AddMarkupContent(15, "<style>\r\n    .ToolbarContent {\r\n        display: inline-flex;\r\n        grid-column-gap: 10px;\r\n        height: 35px;\r\n     \r\n    }\r\n    .SearchBox {\r\n        width: 300px;\r\n        height: auto;\r\n        max-height: 46px;\r\n    }\r\n\r\n    .ToolbarButton {\r\n        height: auto;\r\n        max-height: 46px;\r\n    }\r\n\r\n    .ButtonText {\r\n        font-weight: 500;\r\n    }\r\n</style>");
        }
        #region Properties

        /// <summary>
        /// The text parameters default to empty rather than null, so the placeholder and the button
        /// caption render blank until the parent sets them.
        /// </summary>
        [Parameter] public string SearchBoxText { get; set; } = String.Empty;
        [Parameter] public string NewText { get; set; } = String.Empty;
        [Parameter] public string DiscardText { get; set; } = String.Empty;

#pragma warning disable CA1030
        [Parameter] public EventCallback<string> SearchCallback { get; set; }
        [Parameter] public EventCallback NewDocumentCallback { get; set; }
        [Parameter] public EventCallback DiscardAllCallback { get; set; }
#pragma warning restore CA1030
        #endregion

    }
}
