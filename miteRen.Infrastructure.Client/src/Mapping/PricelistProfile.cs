using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping;

/// <summary>
/// Price list rows and price segments as PricelistService hands them out.
/// </summary>
public class PricelistProfile : Profile
{
    public PricelistProfile()
    {
        CreateMap<PriceListItem, PriceListItemDto>();
        CreateMap<PriceSegment, PriceSegmentDto>();
    }
}
