/*
 * Registers AutoMapper maps between discount entities and DTOs, each two-way through ReverseMap,
 * so properties are matched by name in both directions.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping;

public class DiscountProfile : Profile
{
    public DiscountProfile()
    {
        // generic
        CreateMap<Discount, DiscountDto>().ReverseMap();
        // DTO-first order still maps both ways.
        CreateMap<Discount2Dto, Discount2>().ReverseMap();
        CreateMap<DiscountGroupDto, DiscountGroup>().ReverseMap();
        CreateMap<LegalPersonDiscountGroupDto, LegalPersonDiscountGroup>().ReverseMap();
        CreateMap<ItemDiscountDto, ItemDiscount>().ReverseMap();
    }
}
