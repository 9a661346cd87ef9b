/*
 * Command carrying server, client, company, premise and device IDs, all empty by default; its
 * handler sends it to IAuthClientService.FixRegistration and wraps the RegisterDeviceDto it gets
 * back.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

namespace miteRen.Core.Application.Client.Features.RPC.Auth.Commands;

public class FixRegistrationCommand : RpcBase, IRequest<Result<RegisterDeviceDto>>
{
    public string ServerID { get; set; } = string.Empty;
    public string ClientID { get; set; } = string.Empty;
    public string CompanyId { get; set; } = string.Empty;
    public string BusinessPremiseId { get; set; } = string.Empty;
    public string ElectronicDeviceId { get; set; } = string.Empty;
}
