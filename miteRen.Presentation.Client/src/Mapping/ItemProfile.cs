/*
 * Registers AutoMapper maps for item inventory. A GetItemsInventoryQuery becomes an
 * ItemInventoryRequest, and the response types (ItemInventoryResponse, InventoryItem, InventoryDto
 * and the weights response) become client DTOs and models. Nested members are converted through
 * the other maps registered in the same configuration.
 */
using AutoMapper;
using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Features.RPC.Item.Queries;
using miteRen.gRPC.Protos;
using miteRen.Presentation.Client.Model.Register;

namespace miteRen.Presentation.Client.Mapping;

public class ItemProfile: Profile
{
    public ItemProfile()
    {
        // Ids feeds ItemId and WarehouseId feeds Warehouse because the names differ. Other
        // same-named members map by convention.
        CreateMap<GetItemsInventoryQuery, ItemInventoryRequest>()
            .ForMember(m => m.ItemId, opt =>
            {
                opt.MapFrom(p => p.Ids);
            })
            .ForMember(m => m.Warehouse, opt =>
            {
                opt.MapFrom(p => p.WarehouseId);
            });

        CreateMap<InventoryItem, ItemInventoryDto>()
            .ForMember(m => m.Id, opt =>
            {
                opt.MapFrom(p => p.Id);
            })
            .ForMember(m => m.Inventory, opt =>
            {
                opt.MapFrom(p => p.Inventory);
            });

        CreateMap<InventoryDto, InventoryByWarehouseModel>()
            .ForMember(m => m.WarehouseCode, opt =>
            {
                opt.MapFrom(p => p.WarehouseCode);
            })
            .ForMember(m => m.WarehouseName, opt =>
            {
                // A missing Warehouse yields an empty name rather than null.
                opt.MapFrom(p => p.Warehouse != null ? p.Warehouse.Name : string.Empty);
            })
            .ForMember(m => m.InventoryQuantity, opt =>
            {
                opt.MapFrom(p => p.InventoryQuantity);
            });

        CreateMap<ItemInventoryResponse, LiveInventoryDto>()
                .ForMember(m => m.Total, opt =>
                {
                    opt.MapFrom(p => p.Total);
                })
                .ForMember(m => m.Inventories, opt =>
                {
                    // Inventories takes InventoryItems, and AutoMapper converts its contents with
                    // whichever registered map matches their types, such as InventoryItem to
                    // ItemInventoryDto.
                    opt.MapFrom(p => p.InventoryItems);
                });

        // There are no member overrides here, so a member is copied only where its name matches on
        // both sides.
        CreateMap<ItemInventoryWeightsResponse, InventoryWeightDto>();
    }
}
