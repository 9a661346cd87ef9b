/*
 * Holds the injected services and parameters for the item copy dialog grid, and reads the number
 * of quantity decimals that the render code uses to format the Quantity column.
 */
namespace miteRen.Presentation.Client.Shared.Components.Register
{
    using miteRen.Common;
    using miteRen.Common.DTOs.Document.Invoice;
    using miteRen.Common.Enumerations;
    using miteRen.Common.Interfaces;
    using GeneratedLocalization.miteRen.Common.Localization;
    using miteRen.Core.Application.Client.Features.Invoice.DTOs;
    using GeneratedLocalization.miteRen.Infrastructure.Client;
    using miteRen.Presentation.Client.Model.Register;
    using AutoMapper;
    using MediatR;
    using Microsoft.AspNetCore.Components;
    using Telerik.Blazor.Components;

    public partial class ItemCopyItemsDialogContent : ComponentBase
    {
        [Inject] private ICommonParametersLoader parameterLoader { get; set; }
        [Inject] private CommonLocalizer commonLoc { get; set; }
        [Inject] private ClientLocalizer loc { get; set; }
        [Inject] private IMapper Mapper { get; set; }
        [Inject] private IMediator Mediator { get; set; }
        [CascadingParameter] public RegisterInvoiceViewModel Invoice { get; set; }
        /// <summary>
        /// Rows shown by the grid; the empty default gives the grid a list when the parent does not
        /// set one.
        /// </summary>
        [Parameter] public List<InvoiceItemDto> Items { get; set; } = new();
        [Parameter] public ItemCopyDocumentType DocumentType { get; set; }
        private TelerikGrid<InvoiceItemDto> itemsGrid { get; set; }
        private List<ItemCopyDocumentTypeDto> DocumentTypes { get; set; } = new List<ItemCopyDocumentTypeDto>();

        /// <summary>
        /// Starts at 2 so that any render before initialization still builds a valid format string.
        /// </summary>
        private int QuantityDecimals { get; set; } = 2;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Falls back to 2 when CommonParameters is null or carries no value; a setting of 4
            // gives the Quantity column the format n4.
            QuantityDecimals = parameterLoader.CommonParameters?.QuantityNumberOfDecimals ?? 2;
        }
    }
}
