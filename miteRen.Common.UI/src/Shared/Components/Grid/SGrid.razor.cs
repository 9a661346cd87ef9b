/*
 * Extends the Telerik grid with a bold, localized no-data message and a style block that hides one
 * stretched action button and the second column-menu item. AddPager builds an SPager bound to the
 * grid's CurrentPage, TotalCount and PageSize, and a page change from it sets CurrentPage and
 * rebinds. ReloadData just rebinds.
 */
using GeneratedLocalization.miteRen.Common.Localization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;

namespace miteRen.Common.UI.Shared.Components.Grid
{
	public class SGrid<TItem> : TelerikGrid<TItem> 
	{
		[Inject] 
		private CommonLocalizer Loc { get; set; } = null!;

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			base.BuildRenderTree(builder);
			// The style is added after the base content, so it is emitted right after the grid
			// markup.
			builder.AddMarkupContent(0, "<style>\r\n    .k-actions.k-actions-stretched > .telerik-blazor.k-button.k-button-solid.k-rounded-md.k-button-md.k-button-solid-base {\r\n        display: none;\r\n    }\r\n\r\n    .k-columnmenu-item-wrapper:nth-child(2) {\r\n        display: none;\r\n    }\r\n</style>");
		}

		protected override async Task OnInitializedAsync()
		{
			await base.OnInitializedAsync();

			// Runs after base initialization; the injected Loc is already set by now, which the
			// fragment needs when it renders.
			NoDataTemplate = AddContent(); 
		}

		RenderFragment AddContent() => builder =>
		{
			builder.AddContent(1, new MarkupString($"<strong>{Loc.GetCommonTextNoData()}</strong>"));
		};

        RenderFragment AddPager() => builder =>
        {
            builder.OpenComponent<SPager>(0);
            builder.AddAttribute(0, nameof(SPager.CurrentPage), CurrentPage);
            builder.AddAttribute(1, nameof(SPager.Total), TotalCount);
            // nameof(PageSize) resolves to the grid's own property name, "PageSize", which matches
            // the SPager parameter of the same name.
            builder.AddAttribute(2, nameof(PageSize), PageSize);
            builder.AddAttribute(3, nameof(SPager.OnPageChanged), EventCallback.Factory.Create<int>(this, async page =>
            {
                CurrentPage = page;
                // Rebind makes the grid read its data again for the new CurrentPage.
                Rebind();
                await Task.CompletedTask;
            }));
            builder.CloseComponent();
        };

        public async Task ReloadData()
        {            
            Rebind();
            await Task.CompletedTask;
        }
    }
}
