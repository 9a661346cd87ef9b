/*
 * Registers AutoMapper maps between item, VAT and item-group DTOs and their domain entities, both
 * ways; only the discount member differs in name between sides.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class ItemProfile : Profile
    {
        public ItemProfile()
        {
            // The renamed discount field is mapped back explicitly; other members map by name.
            CreateMap<ItemDto, Item>()
                .ForMember(m => m.DiscountPercent, opt => opt.MapFrom(p => p.DefaultDiscountPercent));

            // Written out, rather than via ReverseMap, so the discount rename also applies
            // entity-to-DTO.
            CreateMap<Item, ItemDto>()
                .ForMember(m => m.DefaultDiscountPercent, opt => opt.MapFrom(p => p.DiscountPercent));

            // These pairs rely purely on name matching in both directions.
            CreateMap<VatItemDto, VatItem>().ReverseMap();
            CreateMap<VatItemRateDto, VatItemRate>().ReverseMap();
            CreateMap<ItemGroupDto, ItemGroup>().ReverseMap();
        }
    }
}
