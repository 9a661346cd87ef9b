/*
 * Registers an AutoMapper profile that copies an OrderBook entity onto an OrderBookDto, so code
 * holding a configured mapper can turn order books into the data-transfer shape. Only the
 * entity-to-DTO direction is declared here, and no reverse map is set up.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping;

public class OrderBookProfile : Profile
{
    public OrderBookProfile()
    {
        // Each member is bound explicitly to its same-named source property, so renaming a
        // property on either side means updating the matching MapFrom.
        CreateMap<OrderBook, OrderBookDto>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
            .ForMember(m => m.InvoiceBookId, opt => opt.MapFrom(p => p.InvoiceBookId))
            .ForMember(m => m.AccountingBookGroupId, opt => opt.MapFrom(p => p.AccountingBookGroupId))
            .ForMember(m => m.CostCenterId, opt => opt.MapFrom(p => p.CostCenterId))
            .ForMember(m => m.Consignment, opt => opt.MapFrom(p => p.Consignment))
            .ForMember(m => m.PriceSegmentId, opt => opt.MapFrom(p => p.PriceSegmentId))
            .ForMember(m => m.ActionPriceSegmentId, opt => opt.MapFrom(p => p.ActionPriceSegmentId))
            .ForMember(m => m.BusinessPremiseId, opt => opt.MapFrom(p => p.BusinessPremiseId))
            .ForMember(m => m.WarehouseId, opt => opt.MapFrom(p => p.WarehouseId))
            .ForMember(m => m.ConsigmentWarehouseId, opt => opt.MapFrom(p => p.ConsigmentWarehouseId));
    }
}
