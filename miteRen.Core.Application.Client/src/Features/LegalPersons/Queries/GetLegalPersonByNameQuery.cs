using miteRen.Core.Application.Client.Services;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using MediatR;

namespace miteRen.Core.Application.Client.Features.LegalPersons.Queries;
public class GetLegalPersonByNameQuery : IRequest<Result<List<LegalPersonSearchDto>>>
{
    /// <summary>
    /// True only when Name is non-empty. Callers can use it to avoid sending an unfiltered search.
    /// </summary>
    public bool AnyFilter()
    {
        return !string.IsNullOrEmpty(Name);
    }
    /// <summary>
    /// Gets or sets the customer name.
    /// </summary>
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Use Name as the full name of customers or as the Code of customers, for example, a telephone number.
    /// </summary>
    public bool IsCode { get; set; } = false;
    /// <summary>
    /// Passed through unchanged to the service.
    /// </summary>
    public bool UseVPI { get; set; } = false;
}

/// <summary>
/// Handles the <see cref="GetLegalPersonByNameQuery"/> by executing the GetLegalPersonByName query
/// using dependency injection and service scopes.
/// </summary>
/// <remarks>
/// This handler manages the creation of a new service scope for each invocation,
/// ensuring proper disposal of scoped services. It retrieves the required services,
/// executes the query, and returns a <see cref="Result{List{LegalPersonSearchDto}}"/> containing the list of matching legal persons.
/// </remarks>
public class GetLegalPersonByNameQueryHandler : IRequestHandler<GetLegalPersonByNameQuery, Result<List<LegalPersonSearchDto>>>
{
    public GetLegalPersonByNameQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<List<LegalPersonSearchDto>>> Handle(GetLegalPersonByNameQuery request, CancellationToken cancellationToken)
    {
        // The list is created before the scope so that an empty result is still returned as an
        // empty list, not null.
        var items = new List<LegalPersonSearchDto>();
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ILegalPersonService>();

        // Results are streamed and collected into a list. Cancellation flows into the enumeration
        // through the token.
        await foreach (var item in service.GetLegalPersonByName(request, cancellationToken))
        {
            // Null entries from the stream are dropped, so the returned list never contains null.
            if (item is not null)
            {
                items.Add(item);
            }
        }
        return await Result<List<LegalPersonSearchDto>>.SuccessAsync(items);
    }
}
