/*
 * Registers an AutoMapper map from the PresetView entity to PresetViewDto, copying Id, Name and
 * Preset explicitly. Other members follow AutoMapper's name-based convention.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Presentation.Client.Mapping;

public class PresetViewProfile : Profile
{
    public PresetViewProfile()
    {

        CreateMap<PresetView, PresetViewDto>()
            .ForMember(m => m.Id, opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
            .ForMember(m => m.Preset, opt => opt.MapFrom(p => p.Preset));
    }
}
