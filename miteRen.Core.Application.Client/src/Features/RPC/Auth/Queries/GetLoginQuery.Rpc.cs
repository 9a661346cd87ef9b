/*
 * Login query sent over RPC with premise, client, company and device IDs, all empty by default; it
 * derives from RpcBase, not the authorized base.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Core.Application.Client.Features.RPC.Auth.DTOs;

namespace miteRen.Core.Application.Client.Features.RPC.Auth.Queries;

public class GetLoginQuery : RpcBase, IRequest<Result<LoginDto>>
{
    public string BusinessPremiseID { get; set; } = string.Empty;
    public string ClientID { get; set; } = string.Empty;
    public string CompanyID { get; set; } = string.Empty;
    public string ElectronicDeviceID { get; set; } = string.Empty;
}
