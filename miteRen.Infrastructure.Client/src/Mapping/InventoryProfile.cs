/*
 * Registers AutoMapper maps that turn item queries into gRPC requests and gRPC responses into
 * inventory and warehouse DTOs, plus a two-way inventory entity map. Inventory responses map their
 * nested warehouse through the WarehouseResponse map.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Inventory;
using miteRen.Core.Application.Client.Features.RPC.Item.Queries;
using miteRen.Core.Domain.Client.Entities;
using miteRen.gRPC.Protos;

namespace miteRen.Infrastructure.Client.Mapping;

public class InventoryProfile : Profile
{
    public InventoryProfile()
    {
        // Two-way map, matched by member name.
        CreateMap<InventoryDto, Inventory>().ReverseMap();

        // ItemId is mapped explicitly; other members match by name.
        CreateMap<GetItemInventoryByWarehouseQuery, ItemInventoryByWarehouseRequest>()
            .ForMember(m => m.ItemId, opt => opt.MapFrom(p => p.ItemId));

        // The response's ItemId becomes ItemCode, Quantity becomes InventoryQuantity, and
        // DateChanged is converted with ToDateTime.
        CreateMap<InventoryResponse, InventoryDto>()
            .ForMember(m => m.ItemCode, opt => opt.MapFrom(p => p.ItemId))
            .ForMember(m => m.WarehouseCode, opt => opt.MapFrom(p => p.WarehouseCode))
            .ForMember(m => m.InventoryQuantity, opt => opt.MapFrom(p => p.Quantity))
            .ForMember(m => m.DateChanged, opt => opt.MapFrom(p => p.DateChanged.ToDateTime()))
            .ForMember(m => m.Warehouse, opt => opt.MapFrom(p => p.Warehouse));

        CreateMap<WarehouseResponse, WarehouseDto>()
            .ForMember(m => m.Code, opt => opt.MapFrom(p => p.Code))
            .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name));

        // The stored warehouse's Id is its code.
        CreateMap<miteRen.Core.Domain.Client.Entities.Warehouse, WarehouseDto>()
            .ForMember(m => m.Code, opt => opt.MapFrom(p => p.Id));

        // Maps by matching member names only.
        CreateMap<GetInventoryWeightsQuery, ItemInventoryWeightsRequest>();
    }
}
