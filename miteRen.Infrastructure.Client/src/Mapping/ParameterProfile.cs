/*
 * Registers AutoMapper maps for parameters across three pairs: the application DTO and the domain
 * entity, a save command and its gRPC ParameterRequest, and a refresh command and its
 * RefreshParametersRequest. The parameter identifiers, name, value, user and view mode are carried
 * through each map that includes them.
 */
using AutoMapper;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Parameters.Commands;
using miteRen.gRPC.Protos;
using P = miteRen.Core.Domain.Client.Entities;

namespace miteRen.Infrastructure.Client.Mapping;

public class ParameterProfile : Profile
{
    public ParameterProfile()
    {
        // The entity's CompanyId is filled from the DTO's BackendCompanyId, not from a same-named
        // member. ReverseMap also registers the entity-to-DTO direction.
        CreateMap<ParameterDto, P.Parameter>()
            .ForMember(m => m.Value, opt => opt.MapFrom(p => p.Value))
            .ForMember(m => m.UserId, opt => opt.MapFrom(p => p.UserId))
            .ForMember(m => m.Id, opt => opt.MapFrom(p => p.Id))
            .ForMember(m => m.CompanyId, opt => opt.MapFrom(p => p.BackendCompanyId))
            .ForMember(m => m.ElectronicDeviceId, opt => opt.MapFrom(p => p.ElectronicDeviceId))
            .ForMember(m => m.BuisnessPremiseId, opt => opt.MapFrom(p => p.BuisnessPremiseId))
            .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Name))
            .ForMember(m => m.ViewMode, opt => opt.MapFrom(p => p.ViewMode))
            .ReverseMap();
        
        // Every field reads through the optional Parameter. A command with a null Parameter yields
        // a request whose string fields are all empty and whose ViewMode is 0. A present Parameter
        // with a null ViewMode also gives 0 through GetValueOrDefault, and a set ViewMode is sent
        // as its enum's integer value.
        CreateMap<SaveParameterCommand, ParameterRequest>()
            .ForMember(m => m.BuisnessPremiseId, opt => opt.MapFrom(p => p.Parameter!= null ? p.Parameter.BuisnessPremiseId : string.Empty))
            .ForMember(m => m.CompanyId, opt => opt.MapFrom(p => p.Parameter!= null ? p.Parameter.CompanyId : string.Empty))
            .ForMember(m => m.ElectronicDeviceId, opt => opt.MapFrom(p => p.Parameter!= null ? p.Parameter.ElectronicDeviceId : string.Empty))
            .ForMember(m => m.Id, opt => opt.MapFrom(p => p.Parameter!= null ? p.Parameter.Id : string.Empty))
            .ForMember(m => m.Name, opt => opt.MapFrom(p => p.Parameter!= null ? p.Parameter.Name : string.Empty))
            .ForMember(m => m.Value, opt => opt.MapFrom(p => p.Parameter!= null ? p.Parameter.Value : string.Empty))
            .ForMember(m => m.UserId, opt => opt.MapFrom(p => p.Parameter!= null ? p.Parameter.UserId : string.Empty))
            .ForMember(m => m.ViewMode, opt => opt.MapFrom(p => p.Parameter!= null ? (int)p.Parameter.ViewMode.GetValueOrDefault() : 0))
            .ReverseMap();
        
        // The refresh command's three identifiers are copied straight across, with none of the
        // null substitution used in the save map.
        CreateMap<RefreshParametersCommand, RefreshParametersRequest>()
            .ForMember(m => m.BuisnessPremiseId, opt => opt.MapFrom(p => p.BuisnessPremiseId))
            .ForMember(m => m.CompanyId, opt => opt.MapFrom(p => p.CompanyId))
            .ForMember(m => m.ElectronicDeviceId, opt => opt.MapFrom(p => p.ElectronicDeviceId));
    }
}
