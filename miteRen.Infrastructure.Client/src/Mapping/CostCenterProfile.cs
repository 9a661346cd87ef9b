/*
 * Registers a one-way AutoMapper map from CostCenter entities to CostCenterDto, with members
 * matched by name.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class CostCenterProfile : Profile
    {
        public CostCenterProfile()
        {
            CreateMap<CostCenter, CostCenterDto>();
        }
    }
}
