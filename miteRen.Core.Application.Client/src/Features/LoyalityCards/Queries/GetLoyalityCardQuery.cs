using miteRen.Core.Application.Client.Services;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;
using System.ComponentModel.DataAnnotations;
using Microsoft.Extensions.DependencyInjection;
using System.Threading.Tasks;
using MediatR;

namespace miteRen.Core.Application.Client.Features.LoyalityCards.Queries;
/// <summary>
/// Inherits the authorization fields from AuthorizedRpcBase. Both CardId and CustomerId default to
/// empty strings, so the service receives empty values if the caller sets neither.
/// </summary>
public class GetLoyalityCardQuery : AuthorizedRpcBase, IRequest<Result<LoyalityCardDto>>
{
    /// <summary>
    /// Gets or sets the identifier mandatory element (ID) toward the registered Loyalty card cards database using an identifier for example Card's key or Loyalty card number.
    /// </summary>
    public string CardId { get; set; } = string.Empty;
    /// <summary>
    /// Gets or sets the customer user identification (ID) to query the registered Loyalty card cards database using an identifier from the customer database.
    /// </summary>
    /// <remarks>This field is mandatory parameter which in combination with the parameter Card ID makes a unique identifier.</remarks>
    public string CustomerId { get; set; } = string.Empty;
}

/// <summary>
/// Handles the <see cref="GetLoyalityCardQuery"/> by executing the GetLoyalityCard query
/// using dependency injection and service scopes.
/// </summary>
/// <remarks>
/// This handler manages the creation of a new service scope for each invocation,
/// ensuring proper disposal of scoped services. It retrieves the required services,
/// executes the query, and returns a <see cref="Result{LoyalityCardDto}"/> containing the found loyalty card.
/// </remarks>
public class GetLoyalityCardQueryHandler : IRequestHandler<GetLoyalityCardQuery, Result<LoyalityCardDto>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="GetLoyalityCardQueryHandler"/> class.
    /// </summary>
    /// <param name="serviceScopeFactory">Factory for creating service scopes.</param>
    public GetLoyalityCardQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    /// <summary>
    /// Gets the service scope factory used to create scoped services.
    /// </summary>
    public IServiceScopeFactory ServiceScopeFactory { get; }

    /// <summary>
    /// Handles the execution of the <see cref="GetLoyalityCardQuery"/> request.
    /// Retrieves the required services from a new service scope, executes the GetLoyalityCard operation,
    /// and returns the result.
    /// </summary>
    /// <param name="request">The query request parameters.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>
    /// A task representing the asynchronous operation, containing a <see cref="Result{LoyalityCardDto}"/>.
    /// </returns>
    public async Task<Result<LoyalityCardDto>> Handle(GetLoyalityCardQuery request, CancellationToken cancellationToken)
    {
        // A new scope per query keeps the scoped loyalty-card service from outliving this call.
        using var scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ILoyalityCardService>();

        // Whatever the service returns, including null when no card is found, is wrapped as a
        // success.
        var loyalityCard = await service.GetLoyalityCard(request, cancellationToken);
        // Exceptions are not caught here, so a failed lookup surfaces as a thrown exception rather
        // than a failed Result.
        return await Result<LoyalityCardDto>.SuccessAsync(loyalityCard);
    }
}
