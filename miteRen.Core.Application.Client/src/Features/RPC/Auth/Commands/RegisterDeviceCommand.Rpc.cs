using MediatR;
using miteRen.Common.Enumerations;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

namespace miteRen.Core.Application.Client.Features.RPC.Auth.Commands;

/// <summary>
/// Initial device registration: the server and client IDs, with the device fingerprint and platform.
/// </summary>
public class RegisterDeviceCommand : RpcBase, IRequest<Result<RegisterDeviceDto>>
{
    public string ServerID { get; set; } = string.Empty;
    public string ClientID { get; set; } = string.Empty;
    public string OSID { get; set; } = string.Empty;
    public Platform Platform { get; set; }
}
