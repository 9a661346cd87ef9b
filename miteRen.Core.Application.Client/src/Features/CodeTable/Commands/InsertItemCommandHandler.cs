/*
 * Runs each InsertItemCommand sent through MediatR by creating a new async service scope,
 * resolving IItemService from it and awaiting InsertItem with the command and cancellation token.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;

namespace miteRen.Core.Application.Client.Features.CodeTable.Commands
{
    /// <summary>
    /// Inserts an item and passes the service's result straight back; exceptions become failures
    /// with their message.
    /// </summary>
    public class InsertItemCommandHandler : IRequestHandler<InsertItemCommand, Result>
    {
        public InsertItemCommandHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result> Handle(InsertItemCommand command, CancellationToken cancellationToken)
        {
            try
            {
                // The awaited disposal ends the scope after the insert completes, so scoped
                // services are not reused across requests.
                await using var scope = ServiceScopeFactory.CreateAsyncScope();

                return await scope.ServiceProvider.GetRequiredService<IItemService>().InsertItem(command, cancellationToken);
            }
            catch (Exception ex)
            {
                // GetRequiredService throws when IItemService is not registered, so a missing
                // registration also ends here as a failure.
                return Result.Failure(ex.Message);
            }
        }
    }
}
