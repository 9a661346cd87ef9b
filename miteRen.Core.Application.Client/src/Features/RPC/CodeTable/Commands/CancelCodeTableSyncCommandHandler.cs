/*
 * Handles the cancel command by passing the whole request and the cancellation token to the code
 * table service and returning its Result unchanged; the handler adds no checks of its own.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.CodeTable.Commands;

public class CancelCodeTableSyncCommandHandler : IRequestHandler<CancelCodeTableSyncCommand, Result>
{
    public CancelCodeTableSyncCommandHandler(ICodeTableService codeTableService) => CodeTableService = codeTableService;

    public ICodeTableService CodeTableService { get; }

    public async Task<Result> Handle(CancelCodeTableSyncCommand request, CancellationToken cancellationToken)
    {
        return await CodeTableService.CancelSynchronization(request, cancellationToken);
    }
}
