using AutoMapper;
using miteRen.Core.Application.Client.Features.RPC.Auth.Commands;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Auth.Queries;
using miteRen.gRPC.Protos;

namespace miteRen.Presentation.Client.Mapping
{
    /// <summary>
    /// Represents a mapping profile for authentication-related operations, such as login queries and device registration
    /// commands.
    /// </summary>
    /// <remarks>The AuthProfile class configures AutoMapper mappings between application-level authentication
    /// queries and commands and their corresponding gRPC protocol buffer request and response types. This enables
    /// seamless conversion between domain models and gRPC messages in login and device registration scenarios. Use this
    /// profile when integrating AutoMapper into services that handle authentication workflows using both standard
    /// application objects and gRPC protocol communication.</remarks>
    public class AuthProfile : Profile
    {
        /// <summary>
        /// Initializes a new instance of the AuthProfile class and configures AutoMapper mappings between application
        /// queries/commands and their corresponding gRPC protocol buffer request types.
        /// </summary>
        /// <remarks>This profile defines mappings for authentication-related operations, such as login and
        /// device registration, enabling automatic conversion between application-level objects and gRPC messages. Use
        /// this constructor to register these mappings when initializing AutoMapper in your application to ensure
        /// consistent data transformation for authentication and device management workflows.</remarks>
        public AuthProfile()
        {
            // Requests map by matching member names, so renaming a property on either side
            // silently stops it from being copied.
            CreateMap<GetLoginQuery, AuthLoginRequest>();
            CreateMap<RegisterDeviceCommand, RegisterDeviceRequest>();
            CreateMap<FixRegistrationCommand, FixRegistrationRequest>();

            CreateMap<AuthLoginResponse, LoginDto>();
            // The message calls the device name PosDeviceName, so it must be routed to Name by
            // hand. The other members keep the same name on both sides.
            CreateMap<RegisterDeviceResponse, RegisterDeviceDto>()
                .ForMember(m => m.Name, opt => opt.MapFrom(p => p.PosDeviceName))
                .ForMember(m => m.CompanyVAT, opt => opt.MapFrom(p => p.CompanyVAT))
                .ForMember(m => m.IsCertificatePasswordEncrypted, opt => opt.MapFrom(p => p.IsCertificatePasswordEncrypted))
                .ForMember(m => m.DefaultPriceSegment, opt => opt.MapFrom(p => p.DefaultPriceSegment));
            // Reply status objects map by name. Any profile mapping replies that contain a Status
            // relies on this registration.
            CreateMap<Status, StatusDto>();

            // ToDateTime gives a UTC DateTime, which ConvertTimeFromUtc accepts. The licence times
            // then reach the DTO in the device's local zone, not in UTC.
            CreateMap<CheckLicenseResponse, LicenseDto>()
                .ForMember(m => m.BlockLicenseTime, opt => opt.MapFrom(p => TimeZoneInfo.ConvertTimeFromUtc(p.BlockLicenseDate.ToDateTime(), TimeZoneInfo.Local)))
                .ForMember(m => m.CheckLicenseTime, opt => opt.MapFrom(p => TimeZoneInfo.ConvertTimeFromUtc(p.CheckLicenseDate.ToDateTime(), TimeZoneInfo.Local)));

            // Server time is shifted to local time in the same way, so it can be compared directly
            // with the local licence times.
            CreateMap<GetServerTimeResponse, ServerTimeDto>()
                .ForMember(m => m.ServerTime, opt => opt.MapFrom(p => TimeZoneInfo.ConvertTimeFromUtc(p.ServerTime.ToDateTime(), TimeZoneInfo.Local)));

            // This lookup uses the same name convention as the requests above.
            CreateMap<GetRegisteredDeviceQuery, GetRegisteredDeviceRequest>();
        }
    }
}
