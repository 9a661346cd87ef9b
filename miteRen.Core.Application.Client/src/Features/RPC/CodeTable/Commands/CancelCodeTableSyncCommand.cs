/*
 * Carries the transaction id of a code table sync so an authorized RPC request can cancel that
 * sync.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.CodeTable.Commands;

public class CancelCodeTableSyncCommand : AuthorizedRpcBase, IRequest<Result>
{
    public string TransactionId { get; set; } = string.Empty;
}
