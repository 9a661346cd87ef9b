/*
 * Registers a one-way AutoMapper map from CostUnit entities to CostUnitDto, with members matched
 * by name.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class CostUnitProfile : Profile
    {
        public CostUnitProfile()
        {
            CreateMap<CostUnit, CostUnitDto>();
        }
    }
}
