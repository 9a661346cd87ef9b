/*
 * Groups the device-facing calls for registration, login, licensing, server time, client version
 * and compatibility. Each call takes a command or query object and returns a DTO or a flag.
 */
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Auth.Commands;
using miteRen.Core.Application.Client.Features.RPC.Auth.Queries;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands;
using miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries;

namespace miteRen.Core.Application.Client.Services;

public interface IAuthClientService
{
    Task<RegisterDeviceDto> RegisterDevice(RegisterDeviceCommand command, CancellationToken cancellationToken = default);
    /// <summary>
    /// FixRegistration, unlike its siblings, takes a cancellation token without a default, so every
    /// caller must supply one.
    /// </summary>
    Task<RegisterDeviceDto> FixRegistration(FixRegistrationCommand request, CancellationToken cancellationToken);
    Task<LoginDto> Login(GetLoginQuery query, CancellationToken cancellationToken = default);
    Task<LicenseDto> SetLicenseDate(SetLicenseDateCommand command, CancellationToken cancellationToken = default);
    /// <summary>
    /// This GetServerTime returns a ServerTimeDto, while ITimeService.GetServerTime returns a
    /// DateTime wrapped in a Result.
    /// </summary>
    Task<ServerTimeDto> GetServerTime(GetServerTimeQuery query, CancellationToken cancellationToken = default);
    /// <summary>
    /// SetClientVersion names its command parameter query; its result is only a bool flag.
    /// </summary>
    Task<bool> SetClientVersion(SetClientVersionCommand query, CancellationToken cancellationToken = default);
    Task<RegisterDeviceDto> GetRegisteredDevice(GetRegisteredDeviceQuery request, CancellationToken cancellationToken = default);
    Task<bool> GetCompatibilityInfo(GetCompatibilityQuery query, CancellationToken cancellationToken = default);
}
