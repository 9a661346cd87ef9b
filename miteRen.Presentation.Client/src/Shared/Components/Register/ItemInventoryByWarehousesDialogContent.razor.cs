/*
 * Shows how much stock one item has in each warehouse, or a red connection message in place of the
 * grid. The grid pulls its rows through OnRead, which sends GetItemInventoryByWarehouseQuery
 * through the mediator, maps each returned record to InventoryByWarehouseModel and hands the list
 * to the grid. If that call throws NoInternetAccessException, OnRead clears HasConnection and
 * stores the message. The next render then replaces the grid with the error text.
 */
namespace miteRen.Presentation.Client.Shared.Components.Register
{
    using AutoMapper;
    using miteRen.Common.DTOs;
    using miteRen.Presentation.Client.Model.Register;
    using MediatR;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Telerik.Blazor.Components;
    using miteRen.Core.Domain.Client.Exceptions;
    using GeneratedLocalization.miteRen.Infrastructure.Client;
    using miteRen.Logger;
    using miteRen.Core.Application.Client.Features.RPC.Item.Queries;

    public class ItemInventoryByWarehousesDialogContent : ComponentBase
    {
        [Parameter, EditorRequired] public ItemDto Item { get; set; }
        [Inject] private ClientLocalizer Loc { get; set; }
        [Inject] private IMapper Mapper { get; set; }
        [Inject] private IMediator Mediator { get; set; }
        private TelerikGrid<InventoryByWarehouseModel> Grid { get; set; }
        /// <summary>
        /// Collects mapped rows across OnRead calls; the grid receives this same list instance.
        /// </summary>
        private List<InventoryByWarehouseModel> Inventory = new();
        /// <summary>
        /// Chooses which branch BuildRenderTree renders; it starts true so the grid renders and
        /// OnRead gets a chance to run.
        /// </summary>
        private bool HasConnection { get; set; } = true;
        private string ConnectionError { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (HasConnection)
            {
                builder.OpenComponent<TelerikGrid<InventoryByWarehouseModel>>(0);
                // The grid calls OnRead whenever it needs data. Because the callback is created
                // with this component as receiver, the component re-renders after the callback
                // finishes, and that is how a failed read switches the view to the error text.
                builder.AddComponentParameter(1, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, OnRead));
                builder.AddAttribute(2, "GridColumns", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<GridColumn>(3);
                    columns.AddComponentParameter(4, "Field", "WarehouseCode");
                    columns.AddComponentParameter(5, "Title", Loc.GetItemsInventoryWarehouseCode());
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(7);
                    columns.AddComponentParameter(8, "Field", "WarehouseName");
                    columns.AddComponentParameter(9, "Title", Loc.GetItemsInventoryWarehouse());
                    columns.CloseComponent();

                    columns.OpenComponent<GridColumn>(11);
                    columns.AddComponentParameter(12, "Field", "InventoryQuantity");
                    columns.AddComponentParameter(13, "Title", Loc.GetItemsQuantity());
                    // Shows quantities with two decimals, so 3 appears as 3.00.
                    columns.AddComponentParameter(14, "DisplayFormat", "{0:F2}");
                    columns.CloseComponent();
                }));
                builder.AddComponentReferenceCapture(15, value => Grid = (TelerikGrid<InventoryByWarehouseModel>)value);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(16, "b");
                builder.AddAttribute(17, "class", "InventoryError");
                builder.AddContent(18, ConnectionError);
                builder.CloseElement();
            }

            // Emitted in both branches so the InventoryError class is always defined.
            builder.AddMarkupContent(19, "<style>\r\n    .InventoryError {\r\n        color: red;\r\n    }\r\n</style>");
        }

        private async Task OnRead(GridReadEventArgs args)
        {
            // Without an Item nothing is queried and the grid's read arguments are left unchanged.
            if (Item is not null)
            {
                try
                {
                    var request = new GetItemInventoryByWarehouseQuery()
                    {
                        ItemId = Item.Id,
                    };

                    var response = await Mediator.Send(request);
                    if (response.Succeeded && response.Data is not null)
                    {
                        // Data is consumed as an async stream, so each row is mapped and added as
                        // it arrives.
                        await foreach (var inventory in response.Data)
                        {
                            Inventory.Add(Mapper.Map<InventoryByWarehouseModel>(inventory));
                        }

                        args.Data = Inventory;
                        // Total equals the row count, so the grid treats the whole list as one
                        // complete data set.
                        args.Total = Inventory.Count;
                    }
                }
                catch (NoInternetAccessException ex)
                {
                    // Only this exception is caught; any other exception leaves OnRead unhandled.
                    // Setting HasConnection to false makes the next render drop the grid and show
                    // ConnectionError instead.
                    HasConnection = false;
                    ConnectionError = ex.Message;
                }
            }
        }
    }
}
