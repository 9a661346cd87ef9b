/*
 * Forwards GetOrderBooksQuery to IOrderBookService, resolved from a fresh async DI scope.
 * Exceptions are turned into a failed Result carrying the message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;


namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;

public class GetOrderBooksQueryHandler : IRequestHandler<GetOrderBooksQuery, Result<List<OrderBookDto>>>
{
    public GetOrderBooksQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<List<OrderBookDto>>> Handle(GetOrderBooksQuery request, CancellationToken cancellationToken)
    {
        await using var scope = ServiceScopeFactory.CreateAsyncScope();

        try
        {
            // The service already returns a Result, so its success or failure is passed through
            // unchanged rather than being wrapped again.
            return await scope.ServiceProvider.GetRequiredService<IOrderBookService>().GetOrderBooks(request, cancellationToken);
        }
        catch (Exception ex)
        {
            // Reached only when the call throws. A failure the service returns itself takes the
            // path above.
            return Result<List<OrderBookDto>>.Failure(ex.Message);
        }

    }
}
