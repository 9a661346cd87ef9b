/*
 * Registers an AutoMapper conversion from .NET CultureInfo to CultureDto, taking DisplayName from
 * the culture's NativeName.
 */
using AutoMapper;
using miteRen.Common.Localization.Shared.DTO;
using System.Globalization;

namespace miteRen.Presentation.Client.Mapping
{
    public class CultureProfiles : Profile
    {
        public CultureProfiles()
        {
            CreateMap<CultureInfo, CultureDto>()
                .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
                .ForMember(m => m.DisplayName, opt => opt.MapFrom(p => p.NativeName));
        }
    }
}
