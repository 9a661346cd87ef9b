/*
 * Renders an app bar with a left slot holding at most one button, a centre title, and a right slot
 * that shows a loading spinner, an invoice alert button or the cashier's acronym. Each slot is
 * picked by a priority chain that runs again on every render. What appears therefore depends only
 * on the parameters the parent passes in, and the component keeps no state of its own. A style
 * block for the alert button follows the bar's markup.
 */
using miteRen.Common.DTOs.Cashier;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Shared.Components;

public class SAppBar : ComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "s-appbar");
        __builder.OpenElement(2, "div");
        __builder.AddAttribute(3, "class", "app-bar-side-container");
        // The back button takes priority over the menu button. When the parent binds
        // OnBackButtonClicked, OnButtonClicked is ignored even if it is also bound. When neither
        // is bound, the left container is still emitted but stays empty.
        if (OnBackButtonClicked.HasDelegate)
        {
            __builder.OpenComponent<miteRen.Common.UI.Shared.Components.Buttons.SFlatButton>(4);
            __builder.AddComponentParameter(5, "Class", "btn-menu");
            __builder.AddComponentParameter(6, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, OnBackButtonClicked)));
            // BackButtonEnabled defaults to true, so the button stays clickable unless the parent
            // explicitly passes false.
            __builder.AddComponentParameter(7, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(BackButtonEnabled));
            __builder.AddAttribute(8, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                // The back icon is drawn by CSS on an empty span, and aria-hidden keeps assistive
                // technology from announcing it.
                __builder2.AddMarkupContent(9, "<span class=\"menu-button-icon back-button-icon\" aria-hidden=\"true\"></span>");
            }
            ));
            __builder.CloseComponent();
        }
        else if (OnButtonClicked.HasDelegate)
        {
            __builder.OpenComponent<miteRen.Common.UI.Shared.Components.Buttons.SFlatButton>(10);
            __builder.AddComponentParameter(11, "Class", "btn-menu");
            __builder.AddComponentParameter(12, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, OnButtonClicked)));
            __builder.AddComponentParameter(13, "Enabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(ButtonEnabled));
            __builder.AddAttribute(14, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder2) =>
            {
                __builder2.OpenElement(15, "img");
                // IconPath defaults to the burger-menu SVG served from the shared UI library's
                // static content, so a parent sets it only to swap the icon.
                __builder2.AddAttribute(16, "src", IconPath);
                __builder2.AddAttribute(17, "class", "menu-button-icon");
                __builder2.CloseElement();
            }
            ));
            __builder.CloseComponent();
        }
        __builder.CloseElement();

        __builder.AddMarkupContent(18, "\r\n\r\n    ");
        __builder.OpenElement(19, "span");
        __builder.AddAttribute(20, "class", "app-bar-title");
        __builder.AddContent(21, Title);
        __builder.CloseElement();
        // The right slot checks in a fixed order: loading first, then alerts, then the cashier.
        // For example, with InvoiceStatusLoading true and UnfiscalizedCount 3, only the spinner
        // shows. Once loading turns false with the same count, the alert button replaces it.
        if (InvoiceStatusLoading)
        {
            __builder.OpenElement(22, "div");
            __builder.AddAttribute(23, "class", "app-bar-side-container");
            __builder.OpenComponent<global::Telerik.Blazor.Components.TelerikLoader>(24);
            __builder.AddComponentParameter(25, "Class", "loader-indicator");
            __builder.AddComponentParameter(26, "Type", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Telerik.Blazor.Components.LoaderType>(global::Telerik.Blazor.Components.LoaderType.InfiniteSpinner));
            __builder.AddComponentParameter(27, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("md"));
            __builder.AddComponentParameter(28, "ThemeColor", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>("info"));
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        else if (UnfiscalizedCount > 0 || UnsynchronizedCount > 0)
        {
            __builder.OpenElement(29, "div");
            __builder.AddAttribute(30, "class", "app-bar-side-container invoice-alert-container");
            __builder.OpenElement(31, "button");
            __builder.AddAttribute(32, "type", "button");
            __builder.AddAttribute(33, "class", "invoice-alert-button");
            // The same text serves as both tooltip and accessible name, because the button's only
            // visible content is an aria-hidden "!" glyph.
            __builder.AddAttribute(34, "title", InvoiceAlertTitle);
            __builder.AddAttribute(35, "aria-label", InvoiceAlertTitle);
            // The alert button is rendered whether or not the parent bound OnInvoiceAlertClicked,
            // unlike the left-slot buttons, which are gated on HasDelegate.
            __builder.AddAttribute(36, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>((object)this, OnInvoiceAlertClicked));
            __builder.AddMarkupContent(37, "<span class=\"invoice-alert-indicator\" aria-hidden=\"true\">!</span>");
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            __builder.OpenElement(38, "div");
            __builder.AddAttribute(39, "class", "app-bar-side-container cashier-container");
            // With no cashier the right container is still emitted, just empty, so the bar keeps
            // three children.
            if (Cashier is not null)
            {
                __builder.OpenElement(40, "span");
                __builder.AddAttribute(41, "class", "cashier-name");
                __builder.AddContent(42, Cashier.Acronym);
                __builder.CloseElement();
            }
            __builder.CloseElement();
        }
        __builder.CloseElement();

        __builder.AddMarkupContent(43, "\r\n\r\n\r\n\r\n");
        // Every rule is prefixed with .s-appbar, so these styles only reach elements inside this
        // bar.
        __builder.AddMarkupContent(44, "<style>\r\n    .s-appbar .invoice-alert-button {\r\n        width: 32px;\r\n        height: 32px;\r\n        min-width: 32px;\r\n        min-height: 32px;\r\n        box-sizing: border-box;\r\n        padding: 6px;\r\n        border: 0;\r\n        background-color: transparent;\r\n        display: inline-flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        cursor: pointer;\r\n    }\r\n\r\n    .s-appbar .invoice-alert-indicator {\r\n        width: 20px;\r\n        height: 20px;\r\n        border-radius: 50%;\r\n        background-color: #ED964E;\r\n        color: #FFFFFF;\r\n        display: inline-flex;\r\n        align-items: center;\r\n        justify-content: center;\r\n        font: 600 14px/20px \"Open Sans\";\r\n    }\r\n\r\n    .s-appbar .invoice-alert-button:hover {\r\n        filter: brightness(0.96);\r\n    }\r\n\r\n    .s-appbar .invoice-alert-button:focus-visible {\r\n        outline: 2px solid #023444;\r\n        outline-offset: 2px;\r\n    }\r\n</style>");
    }

    [Parameter]
    public EventCallback OnBackButtonClicked { get; set; }

    [Parameter]
    public EventCallback OnButtonClicked { get; set; }

    [Parameter]
    public CashierDto? Cashier { get; set; }

    [Parameter]
    public int UnfiscalizedCount { get; set; }

    [Parameter]
    public int UnsynchronizedCount { get; set; }

    /// <summary>
    /// While this is true it hides both the invoice alert and the cashier, whatever the counts are.
    /// </summary>
    [Parameter]
    public bool InvoiceStatusLoading { get; set; }

    [Parameter]
    public EventCallback OnInvoiceAlertClicked { get; set; }

    /// <summary>
    /// Defaults to true so the back button needs no extra parameter to be usable.
    /// </summary>
    [Parameter]
    public bool BackButtonEnabled { get; set; } = true;

    [Parameter]
    public bool ButtonEnabled { get; set; } = true;

    [Parameter]
    public string Title { get; set; } = string.Empty;

    [Parameter]
    public string IconPath { get; set; } = "_content/miteRen.Common.UI/ico/burger-menu.svg";

    /// <summary>
    /// Defaults to empty, which leaves the alert button with no tooltip or accessible name until
    /// the parent supplies text.
    /// </summary>
    [Parameter]
    public string InvoiceAlertTitle { get; set; } = string.Empty;

}
