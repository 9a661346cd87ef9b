/*
 * Registers AutoMapper maps in both directions between CountryDto and Country, where the DTO's
 * Code and the entity's Id carry the same value.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping
{
    public class CountryProfile: Profile
    {
        public CountryProfile() 
        {
            // Code feeds Id, and Name, Abbreviation and EU go to the members of the same name.
            CreateMap<CountryDto, Country>()
                .ForMember(m => m.Id, opt => opt.MapFrom(p => p.Code))
                .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
                .ForMember(m => m.Abbreviation, opt => opt.MapFrom(p => p.Abbreviation))
                .ForMember(m => m.EU, opt => opt.MapFrom(p => p.EU));

            // This map mirrors the one above, so a Country mapped to a DTO and back keeps its Id;
            // change both maps together.
            CreateMap<Country, CountryDto>()
                .ForMember(m => m.Code, opt => opt.MapFrom(p => p.Id))
                .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
                .ForMember(m => m.Abbreviation, opt => opt.MapFrom(p => p.Abbreviation))
                .ForMember(m => m.EU, opt => opt.MapFrom(p => p.EU));
        }
    }
}
