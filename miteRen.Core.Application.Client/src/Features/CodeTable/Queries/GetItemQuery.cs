/*
 * MediatR query for one ItemDto picked by ItemCode, which defaults to an empty string, and
 * carrying whatever AuthorizedRpcBase adds.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;

public class GetItemQuery : AuthorizedRpcBase, IRequest<Result<ItemDto>>
{
    public string ItemCode { get; set; } = string.Empty;

}
