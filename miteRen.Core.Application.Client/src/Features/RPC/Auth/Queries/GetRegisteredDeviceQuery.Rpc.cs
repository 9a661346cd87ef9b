/*
 * Query that looks up a device's registration by server, client, company, premise and device IDs;
 * unlike the registration commands, it derives from AuthorizedRpcBase.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

namespace miteRen.Core.Application.Client.Features.RPC.Auth.Queries;

public class GetRegisteredDeviceQuery : AuthorizedRpcBase, IRequest<Result<RegisterDeviceDto>>
{
    public string ServerID { get; set; } = string.Empty;
    public string ClientID { get; set; } = string.Empty;
    public string CompanyId { get; set; } = string.Empty;
    public string BusinessPremiseId { get; set; } = string.Empty;
    public string ElectronicDeviceId { get; set; } = string.Empty;
}
