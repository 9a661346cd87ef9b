/*
 * Maps parameter records between the application's ParameterDto and ParameterMessage from the gRPC
 * protos namespace, in both directions.
 */
using AutoMapper;
using miteRen.Core.Application.Client.Features.Parameter.DTOs;
using miteRen.gRPC.Protos;

namespace miteRen.Presentation.Client.Mapping;

public class ParametersProfile: Profile
{
    public ParametersProfile()
    {
        // Every member listed here is paired with the same name on both sides, so these settings
        // match what convention would do. Any member not listed still maps by name.
        CreateMap<ParameterDto, ParameterMessage>()
            .ForMember(m => m.BackendCompanyId, opt =>
            {
                opt.MapFrom(p => p.BackendCompanyId);
            })
            .ForMember(m => m.BuisnessPremiseId, opt =>
            {
                opt.MapFrom(p => p.BuisnessPremiseId);
            })
            .ForMember(m => m.ElectronicDeviceId, opt =>
            {
                opt.MapFrom(p => p.ElectronicDeviceId);
            })
            .ForMember(m => m.Id, opt =>
            {
                opt.MapFrom(p => p.Id);
            })
            .ForMember(m => m.Name, opt =>
            {
                opt.MapFrom(p => p.Name);
            })
            .ForMember(m => m.UserId, opt =>
            {
                opt.MapFrom(p => p.UserId);
            })
            .ForMember(m => m.Value, opt =>
            {
                opt.MapFrom(p => p.Value);
            })
            .ForMember(m => m.ViewMode, opt =>
            {
                opt.MapFrom(p => p.ViewMode);
            })
            .ReverseMap();
    }
}
