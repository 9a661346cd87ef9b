/*
 * Renders a custom pager bar: first and previous buttons, up to ten numbered buttons for the block
 * of pages holding CurrentPage, "..." buttons that jump between blocks, next and last buttons, and
 * a shown-items summary. The pager keeps no page state of its own. Every button only raises
 * OnPageChanged with a 1-based target page, and the parent must feed the new CurrentPage back in
 * for the bar to change. Total and PageSize drive both the number range and the enabled state of
 * next and last.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.UI.Shared.Components.Buttons;
using Telerik.FontIcons;

namespace miteRen.Common.UI.Shared.Components.Grid
{
    public class SPager : ComponentBase
    {
        [Parameter]
        public int CurrentPage { get; set; } = 0;

        [Parameter]
        public int Total { get; set; } = 0;

        [Parameter]
        public int PageSize { get; set; } = 0;

        [Parameter]
        public EventCallback<int> OnPageChanged { get; set; }

        [Inject]
        private CommonLocalizer Loc { get; set; } = null!;

        #region Rendering

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "telerik-blazor k-pager k-pager-md k-grid-pager");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "k-pager-numbers-wrap");

            builder.OpenComponent<SButtonBase>(4);
            builder.AddComponentParameter(5, "Class", "PagerButton");
            builder.AddComponentParameter(6, "Icon", (FontIcon)67);
            // Compared with 1 only, so the default CurrentPage of 0 still enables this button.
            builder.AddComponentParameter(7, "Enabled", CurrentPage != 1);
            builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFirstPage));
            builder.CloseComponent();
            builder.AddMarkupContent(9, "\r\n        ");

            builder.OpenComponent<SButtonBase>(10);
            builder.AddComponentParameter(11, "Class", "PagerButton");
            builder.AddComponentParameter(12, "Icon", (FontIcon)22);
            builder.AddComponentParameter(13, "Enabled", CurrentPage != 1);
            builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnPreviousPage));
            builder.CloseComponent();
            builder.AddMarkupContent(15, "  \r\n        ");

            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "k-pager-numbers");
            builder.AddAttribute(18, "data-adaptive", "true");

            // Draws at most ten numbers for the current set and stops once the candidate passes
            // LastPage.
            for (int i = 1; CurrentPageSet * 10 + i <= LastPage && i <= 10; i++)
            {
                // Example: CurrentPage 23 gives CurrentPageSet 2, so the loop draws pages 21 to
                // 30, and i = 3 is the selected one.
                bool selected = CurrentPage == CurrentPageSet * 10 + i;
                int page = CurrentPageSet * 10 + i;

                // CurrentPage > 10 is the same as being past the first block. The leading "..."
                // goes to the first page of the previous block: from block 2, (1 * 10) + 1 = 11.
                if (i == 1 && CurrentPage > 10)
                {
                    builder.OpenComponent<SButtonBase>(19);
                    builder.AddComponentParameter(20, "Title", Loc.GetCommonTextMorePages());
                    builder.AddComponentParameter(21, "Class", "PagerButton");
                    builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPreviousPageSetSelected(CurrentPageSet)));
                    builder.AddAttribute(23, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        childBuilder.AddMarkupContent(24, "\r\n                        ...\r\n                    ");
                    }));
                    builder.CloseComponent();
                }

                builder.OpenComponent<SButtonBase>(25);
                builder.AddComponentParameter(26, "Title", Loc.GetCommonTextPage(page));
                builder.AddComponentParameter(27, "Class", "PagerButton " + (selected ? "k-selected" : string.Empty));
                // page is declared inside the loop, so each lambda captures its own number rather
                // than a shared loop variable.
                builder.AddComponentParameter(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnPageSelected(page)));
                builder.AddAttribute(29, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.AddContent(30, page);
                }));
                builder.CloseComponent();

                // Example: Total 250 with PageSize 10 gives LastPage 25. Block 1 draws 11 to 20,
                // and since 20 is not 25 the trailing "..." appears. Block 2 draws 21 to 25 and
                // never reaches i = 10, so no trailing button is drawn.
                if (i == 10 && CurrentPageSet * 10 + i != LastPage)
                {
                    builder.OpenComponent<SButtonBase>(31);
                    builder.AddComponentParameter(32, "Title", Loc.GetCommonTextMorePages());
                    builder.AddComponentParameter(33, "Class", "PagerButton");
                    builder.AddComponentParameter(34, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnNextPageSetSelected(CurrentPageSet)));
                    builder.AddAttribute(35, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        childBuilder.AddMarkupContent(36, "\r\n                        ...\r\n                    ");
                    }));
                    builder.CloseComponent();
                }
            }

            builder.CloseElement();
            builder.AddMarkupContent(37, "\r\n        ");

            builder.OpenComponent<SButtonBase>(38);
            builder.AddComponentParameter(39, "Class", "PagerButton");
            builder.AddComponentParameter(40, "Icon", (FontIcon)20);
            // Enabled by item count, not page count: on page 3 with PageSize 10, CurrentLastItem
            // is 30, so this stays enabled only while Total exceeds 30.
            builder.AddComponentParameter(41, "Enabled", CurrentLastItem < Total);
            builder.AddComponentParameter(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNextPage));
            builder.CloseComponent();
            builder.AddMarkupContent(43, "\r\n        ");

            builder.OpenComponent<SButtonBase>(44);
            builder.AddComponentParameter(45, "Class", "PagerButton");
            builder.AddComponentParameter(46, "Icon", (FontIcon)68);
            builder.AddComponentParameter(47, "Enabled", CurrentLastItem < Total);
            builder.AddComponentParameter(48, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnLastPage));
            builder.CloseComponent();

            builder.CloseElement();
            builder.AddMarkupContent(49, "\r\n\r\n    ");

            builder.OpenElement(50, "span");
            builder.AddAttribute(51, "class", "k-pager-info");
            builder.AddAttribute(52, "data-adaptive", "true");
            // Example: page 3, PageSize 10, Total 25 shows 21, 25, 25, with the last value clamped
            // by CurrentLastPageItem.
            builder.AddContent(53, Loc.GetCommonTextItemOfItems(CurrentFirstItem, CurrentLastPageItem, Total));
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(54, "\r\n\r\n\r\n\r\n");
            // Strips shadow and background from the pager buttons, removes padding on the numbered
            // ones, and colors the navigation icons.
            builder.AddMarkupContent(55, "<style>\r\n    .k-pager-numbers-wrap > button.PagerButton {\r\n        box-shadow: none !important;\r\n        background: none;\r\n    }\r\n\r\n    .k-pager-numbers > button.PagerButton {\r\n        box-shadow: none !important;\r\n        background: none;\r\n        padding: 0px;\r\n    }\r\n\r\n    .k-pager-numbers-wrap > button.PagerButton > span.k-icon {\r\n        color: #0072BC;\r\n    }\r\n</style>");
        }

        #endregion Rendering

        #region Computed properties

        private int CurrentFirstItem 
        {           
            // 1-based index of the first item on the page. With Total 0 on page 1 it still yields
            // 1.
            get => ((CurrentPage - 1) * PageSize) + 1;
        }        

        private int CurrentLastItem 
        {
            get => CurrentPage * PageSize;
        }

        private int CurrentLastPageItem 
        {
            // Clamps to Total so a partial last page reports the real last item rather than a full
            // page's worth.
            get => Math.Min(CurrentLastItem, Total);
        }

        private int CurrentPageSet
        {
            // Zero-based block index in groups of ten. Pages 1 to 10 give 0, and pages 11 to 20
            // give 1 (page 10 gives 9 / 10 = 0).
            get => (CurrentPage - 1) / 10;
        }      

        private int LastPage 
        {
            // Decimal division keeps the remainder so a partial page counts (25 / 10 gives 3),
            // and a PageSize of 0 throws.
            get { return (int) Math.Ceiling((decimal)Total / PageSize); }
        }

        #endregion Computed properties 

        #region Event callback handlers

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            await base.OnAfterRenderAsync(firstRender);
        }

        private async Task OnFirstPage()
        {
            await OnPageChanged.InvokeAsync(1);
        }

        private async Task OnPreviousPage()
        {
            // No lower bound is checked here; the button's disabled state on page 1 is what keeps
            // it from requesting page 0.
            await OnPageChanged.InvokeAsync(CurrentPage - 1);
        }

        private async Task OnNextPage()
        {
            // No upper bound is checked; the CurrentLastItem < Total condition on the button
            // limits it.
            await OnPageChanged.InvokeAsync(CurrentPage + 1);
        }

        private async Task OnLastPage()
        {            
            // Same ceiling as LastPage: Total 25 with PageSize 10 gives 3. A PageSize of 0 throws
            // here as well.
            decimal divided = (decimal)Total / PageSize;
            await OnPageChanged.InvokeAsync((int)Math.Ceiling(divided));
        }

        private async Task OnPageSelected(int page)
        {
            await OnPageChanged.InvokeAsync(page);
        }

        private async Task OnNextPageSetSelected(int pageSet)
        {
            // Block 1 leads to page (2 * 10) + 1 = 21, the first page of the next block.
            await OnPageChanged.InvokeAsync(((pageSet + 1) * 10) + 1);
        }

        private async Task OnPreviousPageSetSelected(int pageSet)
        {
            
            // Block 1 leads to page 1. The button calling this is drawn only from block 1 upward,
            // so the result is never below 1.
            await OnPageChanged.InvokeAsync(((pageSet - 1) * 10) + 1);
        }

        #endregion Event callback handlers

    }
}
