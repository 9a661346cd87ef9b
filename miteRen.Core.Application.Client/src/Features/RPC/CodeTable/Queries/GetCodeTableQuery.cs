/*
 * Requests the code table file over an authorized RPC. Each query gets a new UUID transaction id
 * unless the caller sets one.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using miteRen.Common.Utils;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.DTOs;

namespace miteRen.Core.Application.Client.Features.RPC.CodeTable.Queries;

public class GetCodeTableQuery : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<CodeTableDto>>>
{
    public string TransactionId { get; set; } = GuidHelper.GetUUID();
}
