/*
 * Registers maps that turn a device registration into a stored configuration item and expose
 * stored configuration as DTOs, all by member-name convention.
 */
using AutoMapper;
using miteRen.Common.Models.PosDeviceConfiguration;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

namespace miteRen.Presentation.Client.Mapping;

public class PosDeviceProfile:Profile
{
    public PosDeviceProfile()
    {
        CreateMap<RegisterDeviceDto, PosDeviceConfigurationItem>();
        // The stored configuration is handed out through IPosDeviceConfigurationService as DTOs.
        CreateMap<PosDeviceConfiguration, PosDeviceConfigurationDto>();
        // ReverseMap lets item DTOs be mapped back into stored configuration items.
        CreateMap<PosDeviceConfigurationItem, PosDeviceConfigurationItemDto>().ReverseMap();
        CreateMap<WindowConfiguration, WindowConfigurationDto>();
    }
}
