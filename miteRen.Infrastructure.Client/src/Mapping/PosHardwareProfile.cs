/*
 * Maps POS hardware entities to DTOs and back with AutoMapper, converting the entity's nullable
 * integer device fields to and from enums.
 */
using AutoMapper;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Enums;

namespace miteRen.Infrastructure.Client.Mapping;

public class PosHardwareProfile : Profile
{
    public PosHardwareProfile()
    {
        // Null device fields become enum value 0 here, while the reverse map keeps a null
        // DeviceType null.
        CreateMap<PosHardware, PosHardwareDto>()
            .ForMember(m => m.DeviceInterface, opt => opt.MapFrom(p => (PosDeviceInterface)p.DeviceInterface.GetValueOrDefault()))
            .ForMember(m => m.DeviceType, opt => opt.MapFrom(p => (PosDeviceType)p.DeviceType.GetValueOrDefault()));

        CreateMap<PosHardwareDto, PosHardware>() 
            .ForMember(m => m.DeviceInterface, opt => opt.MapFrom(p => (int)p.DeviceInterface))
            .ForMember(m => m.DeviceType, opt => opt.MapFrom(p => p.DeviceType != null ? (int?)p.DeviceType : null));
    }
}
