/*
 * Renders a read-only Telerik grid that lists the invoice items passed in Items, with nine columns
 * and a small error style block. BuildRenderTree turns off paging, sorting, filtering and
 * selection, and builds every column through AddColumn. The quantity, discount and value columns
 * get a DecimalTemplate that formats the number and right-aligns the cell. The quantity format
 * depends on QuantityDecimals, which the other part of the class sets in OnInitialized before the
 * first render.
 */
namespace miteRen.Presentation.Client.Shared.Components.Register
{
    using System;
    using miteRen.Common.DTOs.Document.Invoice;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Telerik.Blazor;
    using Telerik.Blazor.Components;

    public partial class ItemCopyItemsDialogContent : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikGrid<InvoiceItemDto>>(0);
            builder.AddComponentParameter(1, "Data", Items);
            builder.AddComponentParameter(2, "Height", "60vh");
            builder.AddComponentParameter(3, "Pageable", false);
            builder.AddComponentParameter(4, "Sortable", false);
            builder.AddComponentParameter(5, "RowHeight", 20m);
            builder.AddComponentParameter(6, "ScrollMode", GridScrollMode.Scrollable);
            builder.AddComponentParameter(7, "FilterMode", GridFilterMode.None);
            builder.AddComponentParameter(8, "SelectionMode", GridSelectionMode.None);
            // The column fragment runs each time the grid renders its columns, so the localized
            // titles and QuantityDecimals are read at that moment rather than captured once.
            builder.AddComponentParameter(9, "GridColumns", (RenderFragment)(columns =>
            {
                AddColumn(columns, 10, "50px", "ConsecutiveNr", "#");
                AddColumn(columns, 11, "100px", "ItemCode", loc.GetInvoicesInvoiceItemCopyDocumentItemCode());
                AddColumn(columns, 12, "140px", "Name", loc.GetInvoicesInvoiceItemCopyDocumentItemName());
                AddColumn(columns, 13, "140px", "Name2", loc.GetInvoicesInvoiceItemCopyDocumentItemName2());
                // With QuantityDecimals at 3 the format becomes "n3", so 1234.5 shows as 1,234.500
                // under an en-US culture.
                AddColumn(columns, 14, "100px", "Quantity", loc.GetInvoicesInvoiceItemCopyDocumentQuantity(),
                    DecimalTemplate(item => item.Quantity, $"n{QuantityDecimals}"));
                AddColumn(columns, 15, "100px", "DiscountPercent", loc.GetInvoicesInvoiceItemCopyDocumentDiscount(),
                    DecimalTemplate(item => item.DiscountPercent, "0.00"));
                AddColumn(columns, 16, "100px", "Value", loc.GetInvoicesInvoiceItemCopyDocumentValue(),
                    DecimalTemplate(item => item.Value, "0.00"));
                AddColumn(columns, 17, "140px", "Size", loc.GetInvoicesInvoiceItemCopyDocumentSize());
                AddColumn(columns, 18, "140px", "Color", loc.GetInvoicesInvoiceItemCopyDocumentColor());
            }));
            // Stores the grid instance in itemsGrid once the grid has rendered; the field stays
            // null until then.
            builder.AddComponentReferenceCapture(66, value => itemsGrid = (TelerikGrid<InvoiceItemDto>)value);
            builder.CloseComponent();
            builder.AddMarkupContent(68, "<style>\r\n    .Error {\r\n        color: red;\r\n        font-weight: 500;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Wraps each column in its own region so the inner sequence numbers 0 to 5 can repeat
        /// across calls without confusing the render diff. The outer sequence argument must
        /// therefore differ for each column. Only columns that have a template are right-aligned.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string width, string field, string title, RenderFragment<object> template = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<GridColumn>(0);
            if (template is not null)
            {
                builder.AddComponentParameter(1, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Right);
            }

            builder.AddComponentParameter(2, "Width", width);
            builder.AddComponentParameter(3, "Field", field);
            builder.AddComponentParameter(4, "Title", title);
            if (template is not null)
            {
                builder.AddAttribute(5, "Template", template);
            }

            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Builds a cell template that casts the grid's row context back to InvoiceItemDto, reads
        /// the number with selector and prints it. A null value prints as zero, so with "0.00" a
        /// null shows 0.00 and 7.5 shows 7.50.
        /// </summary>
        private static RenderFragment<object> DecimalTemplate(Func<InvoiceItemDto, decimal?> selector, string format) =>
            context => builder =>
            {
                builder.OpenElement(0, "span");
                builder.AddContent(1, selector((InvoiceItemDto)context).GetValueOrDefault().ToString(format));
                builder.CloseElement();
            };
    }
}
