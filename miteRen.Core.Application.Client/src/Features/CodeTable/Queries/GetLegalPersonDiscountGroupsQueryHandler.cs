/*
 * Resolves ILegalPersonService in a new async DI scope, hands it the query and the cancellation
 * token, and wraps the returned list of discount groups in a successful Result. Exceptions become
 * failed Results.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;

public class GetLegalPersonDiscountGroupsQueryHandler : IRequestHandler<GetLegalPersonDiscountGroupsQuery, Result<List<LegalPersonDiscountGroupDto>>>
{
    public GetLegalPersonDiscountGroupsQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<List<LegalPersonDiscountGroupDto>>> Handle(GetLegalPersonDiscountGroupsQuery request, CancellationToken cancellationToken)
    {
        try
        {
            // Unlike some sibling handlers, the scope is opened inside the try. A failure to
            // create it is therefore also reported as a failed Result. The scope is disposed when
            // the try block exits, after the result is produced.
            await using var scope = ServiceScopeFactory.CreateAsyncScope();

            var results = await scope.ServiceProvider.GetRequiredService<ILegalPersonService>().GetLegalPersonDiscountGroups(request, cancellationToken);

            return Result<List<LegalPersonDiscountGroupDto>>.Success(results);
        }
        catch (Exception ex)
        {
            // Only the exception's message is kept in the failure.
            return Result<List<LegalPersonDiscountGroupDto>>.Failure(ex.Message);
        }
    }
}
