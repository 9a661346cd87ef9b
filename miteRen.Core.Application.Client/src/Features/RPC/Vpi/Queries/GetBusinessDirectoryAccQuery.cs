/*
 * Authorized RPC query carrying a transaction account, empty by default, that resolves to a list
 * of business directory entries.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.Vpi.Queries;

public class GetBusinessDirectoryAccQuery : AuthorizedRpcBase, IRequest<Result<List<BusinessDirectoryDto>>>
{
    public string Account { get; set; } = string.Empty;
}
