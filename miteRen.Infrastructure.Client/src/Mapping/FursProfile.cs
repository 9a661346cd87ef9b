/*
 * Registers one two-way AutoMapper map between FURS log entities and their DTOs, matching
 * properties by name.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities.Invoice;

namespace miteRen.Infrastructure.Client.Mapping;

public class FursProfile : Profile
{
    public FursProfile()
    {
        // generic
        CreateMap<FURSLogDto, FURSLog>().ReverseMap();
    }
}
