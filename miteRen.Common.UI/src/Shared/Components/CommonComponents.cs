/*
 * Renders three reusable Blazor UI pieces with Telerik components. CardList turns each entry of a
 * CardListModel's filtered items into a card with a header toolbar, a body, an optional summary
 * footer and a row of footer buttons. Header and footer clicks are reported to the parent through
 * two callbacks, each carrying the action id, the action name and the card's item.
 * DateSelectorDialogContent binds two date pickers to its own properties and returns them as a
 * DateSelectorViewModel when GetComponentData is called. Help shows a help icon whose localized
 * title appears as a hover tooltip.
 */
using System.Linq;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Shared.Model;
using miteRen.Common.UI.Shared.Model.CardList;
using GeneratedLocalization.miteRen.Common.Localization;
using static Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers;

namespace miteRen.Common.UI.Shared.Components;

/// <summary>
/// Card deck bound to CardModel. Every click handler it builds is created with this component as
/// receiver, so each click also re-renders the list after the parent's callback finishes.
/// </summary>
public class CardList<TItem> : ComponentBase
{
    /// <summary>
    /// Supplies the items, card sizes and the FontModel used in the style block. It defaults to an
    /// empty model, so the component renders even when the parent passes nothing.
    /// </summary>
    [Parameter]
    public CardListModel<TItem> CardModel { get; set; } = new CardListModel<TItem>();

    /// <summary>
    /// Raised with the action id, the action name and the card's item when a header toolbar button
    /// is clicked.
    /// </summary>
    [Parameter]
    public EventCallback<CardActionResponseModel<TItem>> OnHeaderActionCalled { get; set; }

    /// <summary>
    /// Raised the same way as OnHeaderActionCalled, but for the buttons in the card footer.
    /// </summary>
    [Parameter]
    public EventCallback<CardActionResponseModel<TItem>> OnFooterActionCalled { get; set; }

    /// <summary>
    /// Body content shared by all cards. It is used only when an item has no Content and no
    /// ContentTemplate is set.
    /// </summary>
    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    /// <summary>
    /// Per-item body template that receives the card's CardListItemObject. It takes precedence over
    /// ChildContent.
    /// </summary>
    [Parameter]
    public RenderFragment<TItem>? ContentTemplate { get; set; }

    /// <summary>
    /// If the parent did not bind OnHeaderActionCalled, InvokeAsync completes without doing
    /// anything, so a click is then a no-op apart from the re-render.
    /// </summary>
    private Task HeaderActionClicked(CardActionResponseModel<TItem> response)
    {
        return OnHeaderActionCalled.InvokeAsync(response);
    }

    private Task FooterActionClicked(CardActionResponseModel<TItem> response)
    {
        return OnFooterActionCalled.InvokeAsync(response);
    }

    /// <summary>
    /// Builds the whole list by hand. The sequence numbers are fixed per source position and repeat
    /// for every card in the loop, because the renderer matches old and new frames by them.
    /// Changing or reusing one therefore changes how updates are diffed.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "card-container k-card-deck flex-center flex-wrap");
        // ItemsFiltered is checked for null on every pass. A null or empty list still renders the
        // empty container and the style block.
        for (var index = 0; CardModel.ItemsFiltered != null && index < CardModel.ItemsFiltered.Count; index++)
        {
            // ElementAt uses the indexer when the collection implements IList and otherwise walks
            // from the start, which makes the loop quadratic for such collections.
            var item = CardModel.ItemsFiltered.ElementAt(index);
            // For a reference-type TItem this yields null when the item has no object. The value
            // is declared inside the loop, so each card's click handlers capture their own item.
            var contentItem = item.CardListItemObject ?? default(TItem);
            // With exactly one header action, the toolbar drops its right padding so the lone
            // button sits flush at the edge. Zero or several actions leave the class empty.
            var cardToolbarClass = item.HeaderActions.Count == 1 ? "card-no-padding" : "";
            __builder.OpenComponent<TelerikCard>(2);
            // CardWidth is passed straight to TelerikCard as a width string. The card height is
            // applied separately through the .card rule in the style block.
            __builder.AddComponentParameter(3, "Width", TypeCheck<string>(CardModel.CardWidth));
            __builder.AddComponentParameter(4, "Class", TypeCheck<string>("card card-list-card " + item.CardClass));
            __builder.AddAttribute(5, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<CardHeader>(6);
                __builder2.AddComponentParameter(7, "Class", "header");
                __builder2.AddAttribute(8, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<TelerikToolBar>(9);
                    __builder3.AddComponentParameter(10, "OverflowMode", TypeCheck<ToolBarOverflowMode>(ToolBarOverflowMode.Menu));
                    __builder3.AddComponentParameter(11, "Class", TypeCheck<string>("header card-toolbar " + cardToolbarClass));
                    __builder3.AddAttribute(12, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.OpenComponent<ToolBarTemplateItem>(13);
                        __builder4.AddAttribute(14, "ChildContent", (RenderFragment)(__builder5 =>
                        {
                            __builder5.OpenElement(15, "span");
                            __builder5.AddAttribute(16, "style", "font-weight:600");
                            // The header title is emitted as raw markup, so any HTML tags in
                            // HeaderTitle render as elements instead of text.
                            __builder5.AddContent(17, new MarkupString(item?.HeaderTitle));
                            __builder5.CloseElement();
                        }));
                        __builder4.CloseComponent();

                        // Two header layouts follow from this flag. With one action, a spacer
                        // pushes a single button to the right, where it never overflows and shows
                        // only its icon. With two or more actions, every button always sits in the
                        // overflow menu with its name shown.
                        var hasSingleHeader = item.HeaderActions.Count == 1;
                        if (hasSingleHeader)
                        {
                            __builder4.OpenComponent<ToolBarSpacer>(18);
                            __builder4.CloseComponent();
                        }

                        // Example: with two actions, both go into the toolbar's menu and list
                        // their names. With one action, it stays visible with an empty caption.
                        var toolbarOverflow = hasSingleHeader ? ToolBarItemOverflow.Never : ToolBarItemOverflow.Always;
                        var displayName = !hasSingleHeader;

                        foreach (var action in item.HeaderActions)
                        {
                            // Icon is checked before IconClass, so an action that has both uses
                            // Icon. Only this header branch adds the grey flat styling for a
                            // single action.
                            if (action.Icon != null)
                            {
                                __builder4.OpenComponent<ToolBarButton>(19);
                                __builder4.AddComponentParameter(20, "Icon", TypeCheck<object>(action.Icon!.Value));
                                __builder4.AddComponentParameter(21, "Class", TypeCheck<string>(hasSingleHeader ? "s-flat-button s-grey-button" : ""));
                                __builder4.AddComponentParameter(22, "Overflow", TypeCheck<ToolBarItemOverflow>(toolbarOverflow));
                                // The foreach variable action is fresh on each iteration, so every
                                // button's lambda reports its own action's Id and Name together
                                // with this card's contentItem.
                                __builder4.AddComponentParameter(23, "OnClick", TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => await HeaderActionClicked(new CardActionResponseModel<TItem> { Action = action.Id, Name = action.Name, Item = contentItem }))));
                                __builder4.AddAttribute(24, "ChildContent", (RenderFragment)(__builder5 =>
                                {
                                    __builder5.AddContent(25, displayName ? action.Name : "");
                                }));
                                __builder4.CloseComponent();
                            }
                            else if (action.IconClass != null)
                            {
                                __builder4.OpenComponent<ToolBarButton>(26);
                                // IconClass is passed as the toolbar button's icon object, a
                                // string here instead of the value-typed Icon.
                                __builder4.AddComponentParameter(27, "Icon", TypeCheck<object>(action.IconClass!));
                                __builder4.AddComponentParameter(28, "Overflow", TypeCheck<ToolBarItemOverflow>(toolbarOverflow));
                                __builder4.AddComponentParameter(29, "OnClick", TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => await HeaderActionClicked(new CardActionResponseModel<TItem> { Action = action.Id, Name = action.Name, Item = contentItem }))));
                                __builder4.AddAttribute(30, "ChildContent", (RenderFragment)(__builder5 =>
                                {
                                    __builder5.AddContent(31, displayName ? action.Name : "");
                                }));
                                __builder4.CloseComponent();
                            }
                            else
                            {
                                // An action without any icon still gets a button. With a single
                                // action, displayName is false, so this button shows no text at
                                // all.
                                __builder4.OpenComponent<ToolBarButton>(32);
                                __builder4.AddComponentParameter(33, "Overflow", TypeCheck<ToolBarItemOverflow>(toolbarOverflow));
                                __builder4.AddComponentParameter(34, "OnClick", TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => await HeaderActionClicked(new CardActionResponseModel<TItem> { Action = action.Id, Name = action.Name, Item = contentItem }))));
                                __builder4.AddAttribute(35, "ChildContent", (RenderFragment)(__builder5 =>
                                {
                                    __builder5.AddContent(36, displayName ? action.Name : "");
                                }));
                                __builder4.CloseComponent();
                            }
                        }
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                // A whitespace-only markup frame between the header and the body. It does not
                // affect layout.
                __builder2.AddMarkupContent(37, "\r\n            ");
                __builder2.OpenComponent<CardBody>(38);
                __builder2.AddAttribute(39, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenElement(40, "div");
                    // A 4px colored strip across the top of the body. When CardBanner is null, the
                    // background-color declaration is left empty and the browser ignores it, so
                    // the strip has no color.
                    __builder3.AddAttribute(41, "style", "width: 100%; height: 4px; background-color: " + item.CardBanner);
                    __builder3.CloseElement();
                    __builder3.AddMarkupContent(42, "\r\n                ");
                    __builder3.OpenElement(43, "div");
                    __builder3.AddAttribute(44, "class", "body font");
                    // Body content is chosen in a fixed order: the item's own Content, then
                    // ContentTemplate, then ChildContent. Only the first one present is used.
                    if (item.Content != null)
                    {
                        __builder3.AddContent(45, item.Content);
                    }
                    else if (ContentTemplate != null)
                    {
                        // When ContentTemplate is set but the item has no object, the body stays
                        // empty. The code does not fall back to ChildContent in that case.
                        if (contentItem != null)
                        {
                            __builder3.AddContent(46, ContentTemplate(contentItem));
                        }
                    }
                    else if (ChildContent is not null)
                    {
                        __builder3.AddContent(47, ChildContent);
                    }
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
                // The summary footer appears only for items that carry a Summary.
                if (item.Summary != null)
                {
                    __builder2.OpenComponent<CardFooter>(48);
                    __builder2.AddComponentParameter(49, "Class", "summary font card-list-summary");
                    __builder2.AddAttribute(50, "ChildContent", (RenderFragment)(__builder3 =>
                    {
                        __builder3.OpenElement(51, "span");
                        // The total is right-aligned in 10 characters with at least one integer
                        // digit and two decimals, using the current culture's separators. Example:
                        // Count 3, Text "Open", Total 1234.5 and currency "€" give "(3) Open:
                        // 1234.50€". The 7-character number gets three padding spaces.
                        __builder3.AddContent(52, $"({item.Summary.Count}) {item.Summary.Text}: {item.Summary.Total, 10:##0.00}{item.Summary.Currency}");
                        __builder3.CloseElement();
                    }));
                    __builder2.CloseComponent();
                }
                // The action footer is always rendered, even with no FooterActions, so every card
                // keeps the same minimum footer height.
                __builder2.OpenComponent<CardFooter>(53);
                __builder2.AddComponentParameter(54, "Class", "footer card-list-footer");
                __builder2.AddAttribute(55, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<CardActions>(56);
                    __builder3.AddComponentParameter(57, "Class", "footer card-list-footer-actions");
                    __builder3.AddAttribute(58, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.OpenElement(59, "center");
                        // Footer buttons always show the action name in a footerText span,
                        // whatever icon branch applies. Each click reports the action and this
                        // card's item through FooterActionClicked.
                        foreach (var action in item.FooterActions)
                        {
                            if (action.Icon != null)
                            {
                                __builder4.OpenComponent<TelerikButton>(60);
                                __builder4.AddComponentParameter(61, "Class", "card-list-footer-button");
                                __builder4.AddComponentParameter(62, "FillMode", TypeCheck<string>("flat"));
                                __builder4.AddComponentParameter(63, "OnClick", TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => await FooterActionClicked(new CardActionResponseModel<TItem> { Action = action.Id, Name = action.Name, Item = contentItem }))));
                                __builder4.AddAttribute(64, "ChildContent", (RenderFragment)(__builder5 =>
                                {
                                    __builder5.OpenElement(65, "span");
                                    __builder5.AddAttribute(66, "class", "footerText");
                                    __builder5.AddContent(67, action.Name);
                                    __builder5.CloseElement();
                                }));
                                __builder4.CloseComponent();
                            }
                            else if (action.IconClass != null)
                            {
                                __builder4.OpenComponent<TelerikButton>(68);
                                __builder4.AddComponentParameter(69, "Class", "card-list-footer-button");
                                __builder4.AddComponentParameter(70, "Icon", TypeCheck<object>(action.IconClass));
                                __builder4.AddComponentParameter(71, "FillMode", TypeCheck<string>("flat"));
                                __builder4.AddComponentParameter(72, "OnClick", TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => await FooterActionClicked(new CardActionResponseModel<TItem> { Action = action.Id, Name = action.Name, Item = contentItem }))));
                                __builder4.AddAttribute(73, "ChildContent", (RenderFragment)(__builder5 =>
                                {
                                    __builder5.OpenElement(74, "span");
                                    __builder5.AddAttribute(75, "class", "footerText");
                                    __builder5.AddContent(76, action.Name);
                                    __builder5.CloseElement();
                                }));
                                __builder4.CloseComponent();
                            }
                            else
                            {
                                // Fallback for footer actions with neither Icon nor IconClass. It
                                // renders the same flat full-width button with only the name.
                                __builder4.OpenComponent<TelerikButton>(77);
                                __builder4.AddComponentParameter(78, "Class", "card-list-footer-button");
                                __builder4.AddComponentParameter(79, "FillMode", TypeCheck<string>("flat"));
                                __builder4.AddComponentParameter(80, "OnClick", TypeCheck<EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, async () => await FooterActionClicked(new CardActionResponseModel<TItem> { Action = action.Id, Name = action.Name, Item = contentItem }))));
                                __builder4.AddAttribute(81, "ChildContent", (RenderFragment)(__builder5 =>
                                {
                                    __builder5.OpenElement(82, "span");
                                    __builder5.AddAttribute(83, "class", "footerText");
                                    __builder5.AddContent(84, action.Name);
                                    __builder5.CloseElement();
                                }));
                                __builder4.CloseComponent();
                            }
                        }
                        __builder4.CloseElement();
                    }));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(85, "\r\n\r\n");
        // The style element is written after the card container on every render. Its rules are not
        // scoped to this instance, so they apply to every element on the page that carries these
        // class names.
        __builder.OpenElement(86, "style");
        // CardHeight is inserted verbatim as the CSS height of each card, so it must be a complete
        // CSS length such as "320px".
        __builder.AddMarkupContent(87, "\r\n    .card-container {\r\n    }\r\n\r\n    .card-container.k-card-deck {\r\n        gap: 30px;\r\n    }\r\n\r\n    .card {\r\n        box-shadow: 0 1px 2px 0 rgba(0, 0, 0, 0.2), 0 2px 5px 0 rgba(0, 0, 0, 0.19);\r\n        height: ");
        __builder.AddContent(88, CardModel.CardHeight);
        __builder.AddMarkupContent(89, ";\r\n    }\r\n\r\n    .card-list-card {\r\n        display: flex;\r\n        flex-direction: column;\r\n        overflow: hidden;\r\n    }\r\n\r\n    .card-list-card .k-card-body {\r\n        padding-block: var(--kendo-spacing-4, 1rem);\r\n        padding-inline: var(--kendo-spacing-4, 1rem);\r\n        outline: 0;\r\n        flex: 1 1 auto;\r\n        min-height: 0;\r\n        overflow: hidden;\r\n        padding: 0px;\r\n    }\r\n\r\n    .header {\r\n        background-color: #f5f5f5;\r\n        padding-top: 2px;\r\n        padding-bottom: 2px;\r\n        padding-right: 0px;\r\n        font-weight: ");
        // FontWeight from FontModel is reused for the header, the .font class and the footer text,
        // so one value controls all three.
        __builder.AddContent(90, CardModel.FontModel.FontWeight);
        __builder.AddMarkupContent(91, ";\r\n    }\r\n\r\n    .font {\r\n        font-family: ");
        __builder.AddContent(92, CardModel.FontModel.FontFamily);
        __builder.AddMarkupContent(93, ";\r\n        font-size: ");
        __builder.AddContent(94, CardModel.FontModel.FontSize);
        __builder.AddMarkupContent(95, ";\r\n        color: ");
        __builder.AddContent(96, CardModel.FontModel.Color);
        __builder.AddMarkupContent(97, ";\r\n        font-weight: ");
        __builder.AddContent(98, CardModel.FontModel.FontWeight);
        __builder.AddMarkupContent(99, ";\r\n    }\r\n\r\n    .body {\r\n        max-height: calc(");
        // ContentHeight must be a CSS length, because it lands inside calc. Example: "300px" gives
        // max-height calc(300px - 79px), so a body of 221px scrolls. The spaces around the minus
        // sign that calc requires come from the surrounding markup.
        __builder.AddContent(100, CardModel.ContentHeight);
        __builder.AddMarkupContent(101, " - 79px);\r\n        overflow: auto;\r\n        padding: 8px 8px;\r\n    }\r\n\r\n    .card-list-card .body {\r\n        min-height: 0;\r\n    }\r\n\r\n    .summary {\r\n        padding-top: 1px;\r\n        padding-bottom: 1px;\r\n        text-align: right;\r\n    }\r\n\r\n    .card-list-summary {\r\n        flex-shrink: 0;\r\n    }\r\n\r\n    .footer {\r\n        justify-content: center;\r\n        align-content: center;\r\n        padding-top: 1px;\r\n        padding-bottom: 1px;\r\n    }\r\n\r\n    .card-list-footer {\r\n        min-height: 40px !important;\r\n        flex-shrink: 0;\r\n    }\r\n\r\n    .card-list-footer-actions,\r\n    .card-list-footer-actions center {\r\n        width: 100%;\r\n    }\r\n\r\n    .card-list-footer-button {\r\n        min-height: 36px;\r\n        width: 100%;\r\n    }\r\n\r\n    .mobile .card-list-footer {\r\n        min-height: 48px !important;\r\n    }\r\n\r\n    .mobile .card-list-footer-button {\r\n        min-height: 44px;\r\n    }\r\n\r\n    .footerText {\r\n        font-weight: ");
        __builder.AddContent(102, CardModel.FontModel.FontWeight);
        __builder.AddMarkupContent(103, ";\r\n    }\r\n\r\n    .card-toolbar {\r\n        border-style: none;\r\n        width: 100%;\r\n    }\r\n\r\n    .card-no-padding {\r\n        padding-right: 0px !important;\r\n    }\r\n");
        __builder.CloseElement();
    }
}

/// <summary>
/// Two-date dialog body. The dates live in this component's own properties, and a caller reads them
/// back through IComponentDataProvider.
/// </summary>
public class DateSelectorDialogContent : ComponentBase, IComponentDataProvider
{
    /// <summary>
    /// Both dates start at today's date, so reading the data before any change yields a zero-length
    /// range.
    /// </summary>
    [Parameter] public DateTime DateFrom { get; set; } = DateTime.Today;
    [Parameter] public DateTime DateTo { get; set; } = DateTime.Today;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Each picker is bound two-way. Value pushes the property into the picker, and
        // ValueChanged writes the user's choice back.
        __builder.OpenComponent<TelerikDatePicker<DateTime>>(0);
        __builder.AddComponentParameter(1, "Title", "Date from");
        __builder.AddComponentParameter(2, "Value", TypeCheck<DateTime>(DateFrom));
        // The inferred callback assigns the new date to DateFrom, then re-renders this component
        // because it is the receiver, so the picker shows the stored value.
        __builder.AddComponentParameter(3, "ValueChanged", TypeCheck<EventCallback<DateTime>>(EventCallback.Factory.Create<DateTime>(this, CreateInferredEventCallback<DateTime>(this, __value => DateFrom = __value, DateFrom))));
        // Gives the picker an expression identifying the bound property. Input components use it
        // to find the field for validation.
        __builder.AddComponentParameter(4, "ValueExpression", TypeCheck<Expression<Func<DateTime>>>(() => DateFrom));
        __builder.CloseComponent();
        __builder.AddMarkupContent(5, "\r\n");
        __builder.OpenComponent<TelerikDatePicker<DateTime>>(6);
        __builder.AddComponentParameter(7, "Title", "Date to");
        __builder.AddComponentParameter(8, "Value", TypeCheck<DateTime>(DateTo));
        __builder.AddComponentParameter(9, "ValueChanged", TypeCheck<EventCallback<DateTime>>(EventCallback.Factory.Create<DateTime>(this, CreateInferredEventCallback<DateTime>(this, __value => DateTo = __value, DateTo))));
        __builder.AddComponentParameter(10, "ValueExpression", TypeCheck<Expression<Func<DateTime>>>(() => DateTo));
        __builder.CloseComponent();
    }

    /// <summary>
    /// Returns a snapshot of both dates as they stand at call time. Later picker changes do not
    /// alter an object already returned.
    /// </summary>
    public async Task<object> GetComponentData()
    {
        return await Task.FromResult(new DateSelectorViewModel()
        {
            DateFrom = this.DateFrom,
            DateTo = this.DateTo
        });
    }
}

/// <summary>
/// Help icon with a hover tooltip. The tooltip finds the icon through a CSS selector, not through a
/// component reference.
/// </summary>
public class Help : ComponentBase
{

    /// <summary>
    /// Resolved from dependency injection before the first render. It supplies the localized text
    /// used for both the tooltip title and the alt text.
    /// </summary>
    [Inject]
    private CommonLocalizer Loc { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<TelerikTooltip>(0);
        // Matches only an img that has a title attribute and is a direct child of the container
        // below. The tooltip shows that title, so removing the title attribute or changing the
        // container id disconnects the tooltip.
        __builder.AddComponentParameter(1, "TargetSelector", "#raldarex-help-container>img[title]");
        __builder.AddComponentParameter(2, "Position", TypeCheck<TooltipPosition>(TooltipPosition.Bottom));
        __builder.AddComponentParameter(3, "ShowOn", TypeCheck<TooltipShowEvent>(TooltipShowEvent.Hover));
        // This id is what the image's aria-describedby points to. The two values must stay equal.
        __builder.AddComponentParameter(4, "Id", "position-tooltip");
        __builder.CloseComponent();

        __builder.AddMarkupContent(5, "\r\n\r\n");
        __builder.OpenElement(6, "div");
        __builder.AddAttribute(7, "id", "raldarex-help-container");
        __builder.AddAttribute(8, "class", "raldarex-help-container");
        // The image carries both the title that the tooltip reads and the same localized text as
        // alt for screen readers.
        __builder.OpenElement(9, "img");
        __builder.AddAttribute(10, "class", "raldarex-help");
        __builder.AddAttribute(11, "title", Loc.GetHelpClickHere());
        __builder.AddAttribute(12, "aria-describedby", "position-tooltip");
        // Loaded from the static web assets of the miteRen.Common.UI library, so the file must
        // ship in that library's images folder.
        __builder.AddAttribute(13, "src", "_content/miteRen.Common.UI/images/help.svg");
        __builder.AddAttribute(14, "alt", Loc.GetHelpClickHere());
        __builder.CloseElement();
        __builder.CloseElement();


        __builder.AddMarkupContent(15, "\r\n\r\n\r\n\r\n\r\n");
        // Sizes the icon at 29 by 29 pixels and adds a round highlighted background on hover.
        // These rules are global, like those of CardList.
        __builder.AddMarkupContent(16, "<style>\r\n    .raldarex-help-container {\r\n        width: 100%;\r\n        min-height: unset !important;\r\n    }\r\n\r\n    .raldarex-help {\r\n        width: 29px;\r\n        height: 29px;\r\n    }\r\n\r\n    .raldarex-help:hover {\r\n        background-color: #646C84;\r\n        border-radius: 50%;\r\n        box-shadow: 0 0 0 5px #bedffa;\r\n    }\r\n\r\n</style>");
    }
}
