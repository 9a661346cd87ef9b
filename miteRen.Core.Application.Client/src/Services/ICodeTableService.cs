/*
 * Reads a code table as an async stream of CodeTableDto items, and cancels a code-table
 * synchronization with a command that returns a plain Result.
 */
using miteRen.Core.Application.Client.Features.RPC.CodeTable.DTOs;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.Commands;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.Queries;

namespace miteRen.Core.Application.Client.Services;

public interface ICodeTableService
{
    IAsyncEnumerable<CodeTableDto> GetFile(GetCodeTableQuery query, CancellationToken cancellationToken = default);
    Task<miteRen.Common.Models.Result> CancelSynchronization(CancelCodeTableSyncCommand command, CancellationToken cancellationToken = default);
}
