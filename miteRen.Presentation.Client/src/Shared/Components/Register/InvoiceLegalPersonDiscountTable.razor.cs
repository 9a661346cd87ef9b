/*
 * Renders the summary table under an invoice: an optional price-segment dropdown, a total-quantity
 * row, an optional return-fee row and a discount row that opens a discount dialog when clicked. On
 * initialization, and only when the common parameters enable the price-list chooser, it takes the
 * document's segment id and the cached segment list, picks a default segment when the id is empty,
 * and shows the dropdown only when more than one segment exists. Choosing a segment or a discount
 * writes into the cascaded invoice document and then calls RecalculateAllInvoiceItems so item
 * prices follow. Refresh lets a parent force a re-render.
 */
using MediatR;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using miteRen.Common;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Extensions;
using miteRen.Common.Interfaces;
using miteRen.Common.UI.Helpers;
using miteRen.Common.UI.Shared.Components;
using miteRen.Common.UI.Shared.Components.Controls;
using miteRen.Presentation.Client.Model.Register;
using miteRen.Presentation.Client.Services;
using miteRen.Presentation.Client.Services.Actions;
using miteRen.Presentation.Client.Services.Dialog;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components.Web;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Presentation.Client.Shared.Components.Register
{
    public class InvoiceLegalPersonDiscountTable : ComponentBase
    {
        /// <summary>
        /// Supplies the invoice document whose price segment, discount, items and currency this
        /// table reads and writes.
        /// </summary>
        [CascadingParameter]
        public RegisterInvoiceViewModel? InvoiceModel { get; set; }

        /// <summary>
        /// When true, a row with the summed return fees of all items is rendered.
        /// </summary>
        [Parameter]
        public bool EnableReturnFee { get; set; } = false;

        /// <summary>
        /// Decimal places for the discount percent; the default of 2 gives the format "n2", so 12.5
        /// shows as "12.50%".
        /// </summary>
        [Parameter]
        public int AmountOfDecimals { get; set; } = 2;

        [Inject]
        private ICodeTableCacheService CodeTableCacheService { get; set; } = default!;

        [Inject]
        private PosActionRepository PosActionRepository { get; set; } = default!;

        [Inject]
        private ICommonParametersLoader AdminParams { get; set; } = default!;

        [Inject]
        private IMediator Mediator { get; set; } = default!;

        [Inject]
        private IPosDialogService PosDialogService { get; set; } = default!;

        [Inject]
        private ClientLocalizer Loc { get; set; } = default!;

        /// <summary>
        /// Filled from the code-table cache only when the price-list chooser is enabled; otherwise
        /// it stays empty.
        /// </summary>
        private List<PriceSegmentDto> PriceSegments { get; set; } = new List<PriceSegmentDto>();
        /// <summary>
        /// Holds the segment id only during initialization; afterwards the dropdown reads and
        /// writes Document.PriceSegmentId and this field is not updated.
        /// </summary>
        private string SelectedPriceSegment { get; set; } = string.Empty;

        /// <summary>
        /// Becomes true only when the chooser is enabled and more than one segment exists; it
        /// selects both whether the dropdown row is drawn and which layout the total-quantity row
        /// uses.
        /// </summary>
        public bool isVisible { get; set; } = false;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            // With the chooser disabled, the document's segment is left untouched and isVisible
            // stays false.
            if (AdminParams.ShowPricelistChooser)
            {
                SelectedPriceSegment = InvoiceModel.Document.PriceSegmentId;
                PriceSegments = CodeTableCacheService.PriceSegments;

                // An empty id gets the first cached segment, or "0" when the cache holds none; the
                // id is written back and all items are recalculated so their prices match the
                // segment now in force.
                if (SelectedPriceSegment == string.Empty)
                {
                    SelectedPriceSegment = PriceSegments.FirstOrDefault()?.Id ?? "0";
                    InvoiceModel.Document.PriceSegmentId = SelectedPriceSegment;
                    InvoiceModel.RecalculateAllInvoiceItems();
                }

                // With a single segment there is nothing to choose, so the row stays hidden,
                // although the default segment has already been applied above.
                if (PriceSegments.Count() > 1)
                {
                    isVisible = true;
                }
            }
        }

        /// <summary>
        /// Runs when the discount row is clicked; the dialog's result becomes the head discount,
        /// the navigation container's ready-to-edit state is flagged to re-render, and items are
        /// recalculated with the new percent.
        /// </summary>
        private async Task ChangeDiscount()
        {
            var item = InvoiceModel.Document;
            item.DiscountPercent = await InvoiceModel.OpenDiscountDialog();

            InvoiceModel.RegisterNavigationContainer?.RegisterNavigationReadyToEditState.ShouldRerender = true;
            InvoiceModel.RecalculateAllInvoiceItems();
        }

        /// <summary>
        /// Callback for the dropdown's ValueChanged; because the dropdown's Value is read from the
        /// document, writing the id here is what the next render displays.
        /// </summary>
        private void PriceSegmentChanged(string id)
        {
            InvoiceModel.Document.PriceSegmentId = id;
            InvoiceModel.RecalculateAllInvoiceItems();
        }

        /// <summary>
        /// Replaces a null discount with 0, then queues StateHasChanged through InvokeAsync so a
        /// caller outside the render context can trigger the redraw.
        /// </summary>
        public Task Refresh()
        {
            InvoiceModel.Document.DiscountPercent = InvoiceModel.Document.DiscountPercent.GetValueOrDefault();
            return InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Each call site has its own fixed sequence number, and each branch uses its own range, so
        /// the renderer can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "table");
            // Both the quantity sum and the return-fee sum run over this copy of the document's
            // items.
            var items = new List<InvoiceItemDto>(InvoiceModel.Document.Items);

            if (isVisible)
            {
                builder.OpenElement(1, "tr");
                builder.AddAttribute(2, "class", "weak");
                builder.OpenElement(3, "td");
                builder.AddAttribute(4, "class", "leftCol top bottom");
                builder.AddContent(5, Loc.GetInvoicesPriceSegment());
                builder.CloseElement();
                builder.AddMarkupContent(6, "\r\n            ");
                builder.OpenElement(7, "td");
                builder.AddAttribute(8, "class", "dropdown rightCol top bottom");
                builder.OpenComponent<SDropDownList<PriceSegmentDto, string>>(9);
                builder.AddComponentParameter(10, "Data", PriceSegments);
                builder.AddComponentParameter(11, "Value", InvoiceModel.Document.PriceSegmentId);
                builder.AddComponentParameter(12, "ValueChanged", EventCallback.Factory.Create<string>(this, id => PriceSegmentChanged(id)));
                builder.AddComponentParameter(13, "TextField", "Name");
                builder.AddComponentParameter(14, "ValueField", "Id");
                builder.AddComponentParameter(15, "DefaultText", Loc.GetInvoicesSelectPriceSegment());
                builder.AddComponentParameter(16, "Id", "priceSegment");
                builder.AddComponentParameter(17, "Width", "100%");
                builder.AddComponentParameter(18, "Class", "PriceSegmentPicker");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                // On mobile the total-quantity row is left out.
                if (!MobileHelper.IsMobile)
                {
                    builder.OpenElement(19, "tr");
                    builder.AddAttribute(20, "class", "weak");
                    builder.OpenElement(21, "td");
                    builder.AddAttribute(22, "class", "leftCol");
                    builder.AddContent(23, Loc.GetInvoicesInvoiceTotalItems());
                    builder.CloseElement();
                    builder.AddMarkupContent(24, "\r\n                ");
                    builder.OpenElement(25, "td");
                    builder.AddAttribute(26, "class", "rightCol");
                    // Null quantities are skipped by Sum; for quantities 2, null and 3 the cell
                    // shows 5, and an empty item list shows 0.
                    builder.AddContent(27, items.Sum(s => s.Quantity).GetValueOrDefault());
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else if (!MobileHelper.IsMobile)
            {
                // Without the dropdown row, the total-quantity row is the first row, so it carries
                // the top and bottom border classes itself.
                builder.OpenElement(28, "tr");
                builder.AddAttribute(29, "class", "weak top bottom");
                builder.OpenElement(30, "td");
                builder.AddAttribute(31, "class", "leftCol");
                builder.AddContent(32, Loc.GetInvoicesInvoiceTotalItems());
                builder.CloseElement();
                builder.AddMarkupContent(33, "\r\n            ");
                builder.OpenElement(34, "td");
                builder.AddAttribute(35, "class", "rightCol top bottom");
                builder.AddContent(36, items.Sum(s => s.Quantity).GetValueOrDefault());
                builder.CloseElement();
                builder.CloseElement();
            }

            if (EnableReturnFee)
            {
                builder.OpenElement(37, "tr");
                builder.AddAttribute(38, "class", "weak top bottom");
                builder.OpenElement(39, "td");
                builder.AddAttribute(40, "class", "leftCol");
                builder.AddContent(41, Loc.GetInvoicesInvoiceReturnFee());
                builder.CloseElement();
                builder.AddMarkupContent(42, "\r\n            ");
                builder.OpenElement(43, "td");
                builder.AddAttribute(44, "class", "rightCol top bottom");
                // A product is null when fee or quantity is null and is then skipped; fees 0.10 ×
                // 3 and 0.25 × 2 give 0.80, printed as "0.80" followed by the currency.
                builder.AddContent(45, items.Sum(s => s.ReturnFee * s.Quantity).GetValueOrDefault().ToString("n2"));
                builder.AddContent(46, " ");
                builder.AddContent(47, InvoiceModel.Currency);
                builder.CloseElement();
                builder.CloseElement();
            }

            // Missing permissions count as discount allowed.
            var discountForbidden = InvoiceModel.ParameterLoader.Permissions?.ForbidDiscountOnInvoiceHead ?? false;

            builder.OpenElement(48, "tr");
            // The hover class marks the row as clickable only when discount is allowed; the
            // onclick below is attached in both cases.
            builder.AddAttribute(49, "class", "strong " + (discountForbidden ? "" : "hover"));
            builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ChangeDiscount));
            builder.OpenElement(51, "td");
            builder.AddAttribute(52, "class", "leftCol top bottom");
            if (MobileHelper.IsMobile)
            {
                builder.AddContent(53, Loc.GetLegalPersonsPartnerDiscount());
            }
            else
            {
                builder.AddContent(54, Loc.GetLegalPersonsPartnerDiscount());
                // The desktop label appends the dialog's shortcut key in parentheses; if the
                // action is not found, the parentheses are empty.
                builder.AddContent(55, discountForbidden
                    ? ""
                    : "(" + PosActionRepository.GetActionById(PosActionId.OpenDiscountDialog)?.ShortcutKeyValue + ")");
            }
            builder.CloseElement();
            builder.AddMarkupContent(56, "\r\n        ");
            builder.OpenElement(57, "td");
            builder.AddAttribute(58, "class", "rightCol top bottom");
            builder.OpenElement(59, "span");
            // A null discount is shown as 0 in the AmountOfDecimals format.
            builder.AddContent(60, InvoiceModel.Document.DiscountPercent.GetValueOrDefault().ToString($"n{AmountOfDecimals}"));
            builder.AddContent(61, "%");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(62, "\r\n\r\n\r\n");
            // The style block is emitted with every render; the dropdown cell rule removes padding
            // so the picker fills its cell.
            builder.AddMarkupContent(63, "<style>\r\n    table, th, td {\r\n        border-collapse: collapse;\r\n    }\r\n\r\n    tr.weak {\r\n        font-weight: 400;\r\n        color: #757575;\r\n    }\r\n\r\n    tr.strong {\r\n        font-weight: 600;\r\n        background-color: #fcfcfc;\r\n    }\r\n\r\n    tr.hover:hover {\r\n        background-color: #ececec;\r\n    }\r\n\r\n    tr.hover {\r\n        cursor: pointer;\r\n    }\r\n\r\n    .leftCol {\r\n        border-left: 1px solid #e6e6e6;\r\n        padding: 10px 20px 10px 20px;\r\n        width: 50%;\r\n    }\r\n\r\n    .rightCol {\r\n        border-right: 1px solid #e6e6e6;\r\n        padding: 10px 20px 10px 20px;\r\n        text-align: right;\r\n        width: 50%;\r\n    }\r\n\r\n    .top {\r\n        border-top: 1px solid #e6e6e6;\r\n        padding: 10px 20px 10px 20px;\r\n    }\r\n\r\n    .bottom {\r\n        border-bottom: 1px solid #e6e6e6;\r\n        padding: 10px 20px 10px 20px;\r\n    }\r\n\r\n    .dropdown.rightCol.top.bottom {\r\n        padding: 0px 0px 0px 0px;\r\n    }\r\n\r\n    .PriceSegmentPicker {\r\n        background-image: unset;\r\n        color: unset;\r\n        background-color: unset;\r\n        border: 1px solid #e6e6e6;\r\n    }\r\n</style>");
        }
    }
}
