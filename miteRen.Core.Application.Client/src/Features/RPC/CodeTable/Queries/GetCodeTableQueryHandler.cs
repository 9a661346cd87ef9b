/*
 * Returns the code table service's chunk stream wrapped in a successful Result.
 */
using MediatR;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.CodeTable.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.CodeTable.Queries;

public class GetCodeTableQueryHandler : IRequestHandler<GetCodeTableQuery, Result<IAsyncEnumerable<CodeTableDto>>>
{
    public GetCodeTableQueryHandler(ICodeTableService codeTableService) => CodeTableService = codeTableService;

    public ICodeTableService CodeTableService { get; }

    public async Task<Result<IAsyncEnumerable<CodeTableDto>>> Handle(GetCodeTableQuery request, CancellationToken cancellationToken)
    {
        // GetFile's stream is not read here, so the success Result is created before any chunk
        // arrives, and the caller checks each chunk's flags while it enumerates.
        var res = CodeTableService.GetFile(request, cancellationToken);

        return await Result<IAsyncEnumerable<CodeTableDto>>.SuccessAsync(res);
    }
}
