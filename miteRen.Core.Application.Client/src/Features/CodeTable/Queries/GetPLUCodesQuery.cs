/*
 * Fetches all PLU codes through a MediatR request. The handler opens a fresh DI scope, resolves
 * IEANService from it, copies the codes into a list and wraps them in a success Result. Any
 * exception, including one raised while the list is being built, becomes a failure Result that
 * carries only the exception message.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;

public class GetPLUCodesQuery : IRequest<Result<IEnumerable<PLUCodeDto>>>
{
}

public class GetPLUCodesQueryHandler(IServiceScopeFactory serviceScopeFactory)
    : IRequestHandler<GetPLUCodesQuery, Result<IEnumerable<PLUCodeDto>>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

    public async Task<Result<IEnumerable<PLUCodeDto>>> Handle(GetPLUCodesQuery request, CancellationToken cancellationToken)
    {
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var EANService = scope.ServiceProvider.GetRequiredService<IEANService>();
            // ToList runs inside the using block, so the whole sequence is read while the scoped
            // service is still alive. The scope is disposed only when the try block ends.
            var PLUCodes = EANService.GetPLUCodes(request, cancellationToken).ToList();
            return await Result<IEnumerable<PLUCodeDto>>.SuccessAsync(PLUCodes);
        }
        catch (Exception exception)
        {
            return await Result<IEnumerable<PLUCodeDto>>.FailureAsync(exception.Message);
        }
    }
}
