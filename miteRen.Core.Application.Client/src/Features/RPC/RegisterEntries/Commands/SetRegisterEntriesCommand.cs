/*
 * Sends register entries over an authorized RPC and gets the processed entries back as a stream.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.RegisterEntries.Commands;

public class SetRegisterEntriesCommand : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<RegisterEntryDto>>>
{
    public List<RegisterEntryDto> Entries { get; set; }
}
