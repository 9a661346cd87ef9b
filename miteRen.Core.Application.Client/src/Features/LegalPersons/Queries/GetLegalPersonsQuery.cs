using miteRen.Core.Application.Client.Services;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace miteRen.Core.Application.Client.Features.LegalPersons.Queries;
/// <summary>
/// Has no filter fields, so the service decides which legal persons to return.
/// </summary>
public class GetLegalPersonsQuery : IRequest<Result<List<LegalPersonDto>>>
{

}

/// <summary>
/// Handles the <see cref="GetLegalPersonsQuery"/> by executing the GetLegalPersons query
/// using dependency injection and service scopes.
/// </summary>
/// <remarks>
/// This handler manages the creation of a new service scope for each invocation,
/// ensuring proper disposal of scoped services. It retrieves the required services,
/// executes the query, and returns a <see cref="Result{LegalPersonDto}"/> containing the list of legal persons or an error.
/// </remarks>
public class GetLegalPersonsQueryHandler : IRequestHandler<GetLegalPersonsQuery, Result<List<LegalPersonDto>>>
{
    public GetLegalPersonsQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<List<LegalPersonDto>>> Handle(GetLegalPersonsQuery request, CancellationToken cancellationToken)
    {
        // Unlike the other legal-person queries, this handler catches exceptions and turns them
        // into a failed result.
        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<ILegalPersonService>();

            // The service's list is wrapped as it is returned, including when it is null or empty.
            return await Result<List<LegalPersonDto>>.SuccessAsync(await service.GetLegalPersons(request, cancellationToken));
        }
        catch (Exception e)
        {
            return await Result<List<LegalPersonDto>>.FailureAsync(e.Message);
        }
    }
}
