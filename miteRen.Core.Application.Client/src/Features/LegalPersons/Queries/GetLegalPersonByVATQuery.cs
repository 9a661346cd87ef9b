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
public class GetLegalPersonByVATQuery : IRequest<Result<List<LegalPersonSearchDto>>>
{
    /// <summary>
    /// True only when VAT is non-empty. Callers can use it to avoid sending an unfiltered search.
    /// </summary>
    public bool AnyFilter()
    {
        return !string.IsNullOrEmpty(VAT);
    }
    /// <summary>
    /// Gets or sets the VAT identification number of a person subject to VAT.
    /// Enter the number that identifies a person subject to VAT. This element is only needed for a customer who is a VAT payer for the removal of goods or supplies of services by taxable persons to taxable persons in the country.
    /// </summary>
    public string VAT { get; set; } = string.Empty;
    /// <summary>
    /// Passed through unchanged to the service.
    /// </summary>
    public bool UseVPI { get; set; } = false;
}

/// <summary>
/// Handles the <see cref="GetLegalPersonByVATQuery"/> by executing the GetLegalPersonByVAT query
/// using dependency injection and service scopes.
/// </summary>
/// <remarks>
/// This handler manages the creation of a new service scope for each invocation,
/// ensuring proper disposal of scoped services. It retrieves the required services,
/// executes the query, and returns a <see cref="Result{List{LegalPersonSearchDto}}"/> containing the list of matching legal persons.
/// </remarks>
public class GetLegalPersonByVATQueryHandler : IRequestHandler<GetLegalPersonByVATQuery, Result<List<LegalPersonSearchDto>>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GetLegalPersonByVATQueryHandler"/> class.
    /// </summary>
    /// <param name="serviceScopeFactory">Factory for creating service scopes.</param>
    public GetLegalPersonByVATQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    /// <summary>
    /// Gets the service scope factory used to create scoped services.
    /// </summary>
    public IServiceScopeFactory ServiceScopeFactory { get; }

    /// <summary>
    /// Handles the execution of the <see cref="GetLegalPersonByVATQuery"/> request.
    /// Retrieves the required services from a new service scope, executes the GetLegalPersonByVAT operation,
    /// and returns the result.
    /// </summary>
    /// <param name="request">The query request parameters.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>
    /// A task representing the asynchronous operation, containing a <see cref="Result{List{LegalPersonSearchDto}}"/>.
    /// </returns>
    public async Task<Result<List<LegalPersonSearchDto>>> Handle(GetLegalPersonByVATQuery request, CancellationToken cancellationToken)
    {
        // Starts empty, so a search with no matches returns an empty list as a success.
        var items = new List<LegalPersonSearchDto>();
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ILegalPersonService>();

        // Enumerates the asynchronous stream until it completes. An exception thrown mid-stream
        // propagates, and the partly filled list is discarded.
        await foreach (var item in service.GetLegalPersonByVAT(request, cancellationToken))
        {
            // Null entries are skipped, so the returned list holds only real matches.
            if (item is not null)
            {
                items.Add(item);
            }
        }
        // Always returns a success here. Failures show up only as thrown exceptions.
        return await Result<List<LegalPersonSearchDto>>.SuccessAsync(items);
    }
}
