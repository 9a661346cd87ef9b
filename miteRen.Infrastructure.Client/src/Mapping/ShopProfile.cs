using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class ShopProfile : Profile
    {
        public ShopProfile()
        {
            // The DTO's Id is the shop's code (ShopId), the value delivery notes store and look shops up by.
            CreateMap<Shop, ShopDto>()
                .ForMember(m => m.Id, opt => opt.MapFrom(p => p.ShopId));
        }
    }
}
