/*
 * Shows a paged, sortable grid of register invoices supplied by the parent, with a toolbar button
 * that hands printing back to the parent. Rows come only from the GridData parameter, and the
 * component has no loading logic of its own. Clicking the button invokes the PrintEntry callback
 * through EntryToPdf.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using miteRen.Common.DTOs;
using miteRen.Common.UI.Shared.Components.Buttons;
using miteRen.Core.Application.Client.Features.PosParameter.Service;
using miteRen.Core.Application.Client.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace miteRen.Presentation.Client.Shared.Components.Register.Finish
{
    public class RegisterFinishEntryDataGridDialogContent : ComponentBase
    {
        [Inject] private IPosParameterService ParameterService { get; set; }

        [Inject] private IPosAppContext AppContext { get; set; }

        [Inject] private IMediator Mediator { get; set; }

        [Inject] private ClientLocalizer Loc { get; set; }

        /// <summary>
        /// Rows of the grid; defaults to an empty list, so the grid renders with no rows when the
        /// parent passes nothing.
        /// </summary>
        [Parameter] public List<RegisterInvoiceDto> GridData { get; set; } = new();

        /// <summary>
        /// Raised by the toolbar button; when the parent binds nothing, invoking it completes
        /// without doing anything.
        /// </summary>
        [Parameter] public EventCallback PrintEntry { get; set; }

        /// <summary>
        /// Captured from the rendered grid through AddComponentReferenceCapture and null until the
        /// first render.
        /// </summary>
        private TelerikGrid<RegisterInvoiceDto> Grid { get; set; }

        private RegisterInfoDto Register { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers continue across the toolbar fragment (8–11) and the column fragment
            // (13–31), so each frame keeps a fixed, unique position for diffing.
            builder.OpenComponent<TelerikGrid<RegisterInvoiceDto>>(0);
            builder.AddComponentParameter(1, "Data", GridData);
            builder.AddComponentParameter(2, "Height", "500px");
            builder.AddComponentParameter(3, "Pageable", true);
            // Shows 50 rows per page inside a grid with a fixed 500px height; filtering is
            // switched off, while column sorting stays on.
            builder.AddComponentParameter(4, "PageSize", 50);
            builder.AddComponentParameter(5, "Sortable", true);
            builder.AddComponentParameter(6, "FilterMode", GridFilterMode.None);
            builder.AddComponentParameter(7, "GridToolBarTemplate", new RenderFragment(BuildToolBar));
            builder.AddComponentParameter(12, "GridColumns", new RenderFragment(BuildColumns));
            builder.AddComponentReferenceCapture(32, component => Grid = (TelerikGrid<RegisterInvoiceDto>)component);
            builder.CloseComponent();
        }

        private void BuildToolBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SPrimaryButton>(8);
            // The click goes through EntryToPdf, which forwards it to PrintEntry.
            builder.AddComponentParameter(9, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, EntryToPdf));
            builder.AddComponentParameter(10, "ChildContent", new RenderFragment(content =>
            {
                content.AddContent(11, Loc.GetRegisterFinishPrintEntryData());
            }));
            builder.CloseComponent();
        }

        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(13);
            builder.AddComponentParameter(14, "Field", "Number");
            builder.AddComponentParameter(15, "Title", Loc.GetRegisterFinishGridFieldsNumber());
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(17);
            builder.AddComponentParameter(18, "Field", "Year");
            builder.AddComponentParameter(19, "Title", Loc.GetRegisterFinishGridFieldsYear());
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(21);
            builder.AddComponentParameter(22, "Field", "FURSNumber");
            builder.AddComponentParameter(23, "Title", Loc.GetRegisterFinishGridFieldsFURSNumber());
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(25);
            builder.AddComponentParameter(26, "Field", "Cash");
            builder.AddComponentParameter(27, "Title", Loc.GetRegisterFinishGridFieldsValue());
            // Custom cell template: the grid passes the row as an object, so it is cast back to
            // RegisterInvoiceDto.
            builder.AddComponentParameter(28, "Template", new RenderFragment<object>(context => content =>
            {
                var invoice = (RegisterInvoiceDto)context;
                content.OpenElement(29, "span");
                // A null Cash shows as 0.00; "n2" follows the current culture, so 1234.5 renders
                // as "1,234.50" under en-US, followed by the euro sign.
                content.AddContent(30, invoice.Cash.GetValueOrDefault().ToString("n2"));
                content.AddMarkupContent(31, "€");
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns the callback's task so the button awaits the parent's handler.
        /// </summary>
        protected Task EntryToPdf() => PrintEntry.InvokeAsync();
    }
}
