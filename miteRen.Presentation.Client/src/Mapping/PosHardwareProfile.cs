/*
 * Registers AutoMapper conversions both ways between the PosHardware entity, which stores device
 * interface and type as nullable integers, and its DTO, which exposes them as enums.
 */
using AutoMapper;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Enums;
namespace miteRen.Presentation.Client.Mapping;

public class PosHardwareProfile : Profile
{

    public PosHardwareProfile()
    {
        // A null stored integer becomes the enum value 0, so missing data and a real zero look the
        // same in the DTO.
        CreateMap<PosHardware, PosHardwareDto>()
                .ForMember(m => m.DeviceInterface, opt => opt.MapFrom(p => (PosDeviceInterface)(p.DeviceInterface ?? 0)))
                .ForMember(m => m.DeviceType, opt => opt.MapFrom(p => (PosDeviceType)(p.DeviceType ?? 0)));

        CreateMap<PosHardwareDto, PosHardware>()
                .ForMember(m => m.DeviceInterface, opt => opt.MapFrom(p => (int)p.DeviceInterface))
                .ForMember(m => m.DeviceType, opt => opt.MapFrom(p => (int?)p.DeviceType));
    }
}
