/*
 * Lays out the component as a left-column layout. Its first row holds the toolbar, wired to the
 * new-document, discard-all and search handlers and given localized texts. Its second row shows a
 * spinner while IsLoading is set, and otherwise the CardList bound to CardModel. Each card's body
 * lists the draft items from GetItems as quantity, name and price in Currency. A style block after
 * the layout sets the width and font of the name and price cells.
 */
namespace miteRen.Presentation.Client.Shared.Components.Invoice
{
    using System;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Web;
    using Telerik.FontIcons;
    using miteRen.Core.Application.Client.Features.Document.Services;
    using miteRen.Common.UI.Shared.Layout;
    using miteRen.Common.UI.Shared.Model;
    using miteRen.Presentation.Client.Shared.Components.Register;
    using miteRen.Presentation.Client.Model.Register;
    using miteRen.Common.DTOs.Document;
    using miteRen.Common.UI.Shared.Model.CardList;

    public partial class DocumentCardList : Microsoft.AspNetCore.Components.ComponentBase
    {
        /// <summary>
        /// The integer passed with each builder call marks a fixed position in the tree, which
        /// Blazor uses to diff renders, so each number must stay the same for its position on every
        /// render.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<miteRen.Presentation.Client.Shared.Components.Register.RegisterLayoutLeftContent>(0);
            // Dividing by the CSS variable --zoom keeps the column the same on screen when zoomed:
            // at --zoom 1.25, 80vh becomes 64vh. The row heights subtract 150px from that.
            __builder.AddComponentParameter(1, "SideNavHeight", "calc(80vh / var(--zoom))");
            __builder.AddComponentParameter(2, "Row2Height", "calc(calc(80vh / var(--zoom)) - 150px)");
            __builder.AddComponentParameter(3, "Row2MaxHeight", "calc(calc(85vh / var(--zoom)) - 150px)");
            __builder.AddAttribute(4, "Row1", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<miteRen.Presentation.Client.Shared.Components.Invoice.DocumentCardListToolBar>(5);
                // Each callback is created with this component as receiver, so the component
                // re-renders once the handler's task completes.
                __builder2.AddComponentParameter(6, "NewDocumentCallback", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, async () => {
                    await OnNewDocumentClicked();
                })));
                __builder2.AddComponentParameter(7, "DiscardAllCallback", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, async () => {
                    await OnDiscardAllClicked();
                })));
                // The re-render comes after OnSearchClicked has set ItemsFiltered and the parent's
                // OnSearch has finished.
                __builder2.AddComponentParameter(8, "SearchCallback", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, async (System.String search) => {
                    await OnSearchClicked(search);
                })));
                __builder2.AddComponentParameter(9, "SearchBoxText", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Loc.GetDraftSearch()));
                __builder2.AddComponentParameter(10, "DiscardText", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Loc.GetDraftDiscard()));
                __builder2.CloseComponent();
            }));
            __builder.AddAttribute(11, "Row2", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenElement(12, "div");
                __builder2.AddAttribute(13, "style", "background-color:white; padding:30px 15px 30px 15px; height:100%; width:100%; border-top: 1px solid #E6E6E6; overflow:auto;");
                // The spinner replaces the whole card list rather than being drawn over it.
                if (IsLoading)
                {
                    __builder2.OpenComponent<miteRen.Common.UI.Shared.Layout.ScreenCenter>(14);
                    __builder2.AddAttribute(15, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Telerik.Blazor.Components.TelerikLoader>(16);
                        __builder3.AddComponentParameter(17, "Size", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>("lg"));
                        __builder3.AddComponentParameter(18, "Type", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Telerik.Blazor.Components.LoaderType>(Telerik.Blazor.Components.LoaderType.InfiniteSpinner));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                }
                else
                {
                    // Passes CardModel, the header and footer action callbacks and the body
                    // template to CardList, which are then set by name in TypeInference.
                    __Blazor.miteRen.Presentation.Client.Shared.Components.Invoice.DocumentCardList.TypeInference.CreateCardList_0<DocumentHeadDto>(__builder2, 19, 20,
                        CardModel,
                        21, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<miteRen.Common.UI.Shared.Model.CardList.CardActionResponseModel<miteRen.Common.DTOs.Document.DocumentHeadDto>>(this,
                            async item => await OnHeaderActionClicked(item)),
                        22, Microsoft.AspNetCore.Components.EventCallback.Factory.Create<miteRen.Common.UI.Shared.Model.CardList.CardActionResponseModel<miteRen.Common.DTOs.Document.DocumentHeadDto>>(this,
                            async item => await OnFooterActionClicked(item)),
                        23, (Microsoft.AspNetCore.Components.RenderFragment<DocumentHeadDto>)((item) => (__builder3) => {
                            // white-space: pre on this div makes the padded price text keep its
                            // leading spaces.
                            __builder3.OpenElement(24, "div");
                            __builder3.AddAttribute(25, "style", "width: max-content; display: inline-block; white-space: pre;");
                            __builder3.OpenElement(26, "table");
                            __builder3.AddAttribute(27, "style", "border: transparent 0px solid; border-spacing:0 !important; padding: 0; display: inline-block; background-color: transparent;");
                            // GetItems maps the draft items again on every render, separately from
                            // the summary CreateItem built when the card was made.
                            foreach (var itemMain in GetItems(item))
                            {
                                __builder3.OpenElement(28, "tr");
                                __builder3.OpenElement(29, "td");
                                __builder3.AddAttribute(30, "class", "name");
                                // Quantity 2 and Name "Water" render as "2x Water".
                                __builder3.AddContent(31, $"{itemMain.Quantity}x {itemMain.Name}");
                                __builder3.CloseElement();
                                __builder3.AddMarkupContent(32, "\r\n                                            ");
                                __builder3.OpenElement(33, "td");
                                __builder3.AddAttribute(34, "class", "price");
                                // Alignment 10 right-pads the number to ten characters and
                                // "##0.00" gives two decimals with at least one whole digit: Value
                                // 3.5 renders as six spaces, "3.50", a space and the currency. A
                                // null Value renders as ten spaces.
                                __builder3.AddContent(35, $"{itemMain.Value,10:##0.00} {Currency}");
                                __builder3.CloseElement();
                                __builder3.CloseElement();
                            }
                            __builder3.CloseElement();
                            __builder3.CloseElement();
                        }));
                }
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(36, "\r\n\r\n\r\n\r\n\r\n");
            // .name floats left at 174px and wraps long names, while .price floats right at 75px.
            // A style element in the markup is not scoped to this component, so both classes apply
            // to the whole page.
            __builder.AddMarkupContent(37, "<style>\r\n    .name {\r\n        clear: none;\r\n        float: left;\r\n        width: 174" +
"px;\r\n        white-space: pre-wrap;\r\n        word-break: break-word;\r\n        text-align" +
": left;\r\n        font: normal normal 500 14px/22px Open Sans;\r\n        letter-spacing: 0" +
"px;\r\n        color: #757575;\r\n        opacity: 1;\r\n    }\r\n\r\n    .price {\r\n        clear" +
": none;\r\n        float: right;\r\n        width: 75px;\r\n        text-align: right;\r\n      " +
"  font: normal normal 500 14px/22px Open Sans;\r\n        letter-spacing: 0px;\r\n        colo" +
"r: #757575;\r\n        opacity: 1;\r\n    }\r\n</style>");
        }
    }
}
namespace __Blazor.miteRen.Presentation.Client.Shared.Components.Invoice.DocumentCardList
{
    /// <summary>
    /// Opens the generic CardList with its type argument taken from the call site, here
    /// DocumentHeadDto. The arguments are typed as object and passed on by name as CardModel,
    /// OnHeaderActionCalled, OnFooterActionCalled and ContentTemplate.
    /// </summary>
    internal static class TypeInference
    {
        public static void CreateCardList_0<TCardListItem>(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, global::System.Object __arg0, int __seq1, global::System.Object __arg1, int __seq2, global::System.Object __arg2, int __seq3, global::System.Object __arg3)
        {
            __builder.OpenComponent<global::miteRen.Common.UI.Shared.Components.CardList<TCardListItem>>(seq);
            __builder.AddComponentParameter(__seq0, "CardModel", __arg0);
            __builder.AddComponentParameter(__seq1, "OnHeaderActionCalled", __arg1);
            __builder.AddComponentParameter(__seq2, "OnFooterActionCalled", __arg2);
            __builder.AddAttribute(__seq3, "ContentTemplate", __arg3);
            __builder.CloseComponent();
        }
    }
}
