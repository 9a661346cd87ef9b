using miteRen.Core.Application.Client.Services;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace miteRen.Core.Application.Client.Features.LegalPersons.Queries;
public class GetLegalPersonByIdQuery : IRequest<Result<LegalPersonSearchDto>>
{
    /// <summary>
    /// Get or sets the generated and normalized legal person id
    /// </summary>
    public string Id { get; set; } = string.Empty;
}
/// <summary>
/// Handles the <see cref="GetLegalPersonByIdQuery"/> by executing the GetLegalPersonById query
/// using dependency injection and service scopes.
/// </summary>
/// <remarks>
/// This handler manages the creation of a new service scope for each invocation,
/// ensuring proper disposal of scoped services. It retrieves the required services,
/// executes the query, and returns a <see cref="Result{LegalPersonSearchDto}"/> containing the found legal person.
/// </remarks>
public class GetLealPersonByIdQueryHandler : IRequestHandler<GetLegalPersonByIdQuery, Result<LegalPersonSearchDto>>
{
    /// <summary>
    /// Takes a scope factory so that each lookup gets its own scoped legal-person service.
    /// </summary>
    public GetLealPersonByIdQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<LegalPersonSearchDto>> Handle(GetLegalPersonByIdQuery request, CancellationToken cancellationToken)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ILegalPersonService>();

        // The service result is wrapped as a success even when it is null. Exceptions are not
        // caught and propagate to the caller.
        return await Result<LegalPersonSearchDto>.SuccessAsync(await service.GetLegalPersonById(request, cancellationToken));
    }
}
