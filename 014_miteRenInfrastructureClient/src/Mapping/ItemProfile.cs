using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class ItemProfile : Profile
    {
        public ItemProfile()
        {
            // No reverse rename here, so only same-named members map.
            CreateMap<ItemDto, Item>();

            // The names differ, so this field needs an explicit rule; matching by name would leave
            // DefaultDiscountPercent unset.
            CreateMap<Item, ItemDto>()
                .ForMember(m => m.DefaultDiscountPercent, opt => opt.MapFrom(p => p.DiscountPercent));

            CreateMap<VatItemDto, VatItem>().ReverseMap();
            CreateMap<VatItemRateDto, VatItemRate>().ReverseMap();
            CreateMap<ItemGroupDto, ItemGroup>().ReverseMap();
        }
    }
}
