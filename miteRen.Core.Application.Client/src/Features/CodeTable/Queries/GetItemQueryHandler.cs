/*
 * Answers GetItemQuery by resolving IItemClientService from a fresh async DI scope. It passes the
 * whole query and the cancellation token to GetItem and wraps the returned ItemDto in a successful
 * Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries;

public class GetItemQueryHandler : IRequestHandler<GetItemQuery, Result<ItemDto>>
{
    public GetItemQueryHandler(IServiceScopeFactory serviceScopeFactory)
    {
        ServiceScopeFactory = serviceScopeFactory;
    }

    public IServiceScopeFactory ServiceScopeFactory { get; }

    public async Task<Result<ItemDto>> Handle(GetItemQuery request, CancellationToken cancellationToken)
    {
        // The scope is created before the try, so a failure while creating it propagates to the
        // caller instead of becoming a failed Result; the scope is disposed after the return value
        // is built.
        await using var scope = ServiceScopeFactory.CreateAsyncScope();
        try
        {

            var results = await scope.ServiceProvider.GetRequiredService<IItemClientService>().GetItem(request, cancellationToken);


            return Result<ItemDto>.Success(results);
        }
        catch (Exception ex)
        {

            // Any exception from resolving or calling the service becomes a failure holding only
            // the message; the exception type and stack trace are dropped.
            return Result<ItemDto>.Failure(ex.Message);
        }
    }
}
