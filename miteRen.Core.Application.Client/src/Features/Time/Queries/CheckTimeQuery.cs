/*
 * Asks ITimeService for the server's time and runs through BaseRpcHandler, so a failure comes back
 * as a result instead of a throw. HandleRequest resolves the service from a new scope.
 * HandleExceptionResult builds a failed Result<DateTime> from the exception message. The base
 * handler then adds its error entry and exception parameters when that result is an IResult.
 */
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC;
using miteRen.Core.Application.Client.Features.Time.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Time.Queries;

public class CheckTimeQuery : IRequest<Result<DateTime>>
{
}

public class CheckTimeQueryQueryHandler : BaseRpcHandler<CheckTimeQuery, Result<DateTime>>
{
    public IServiceScopeFactory ServiceScopeFactory { get; }

    public CheckTimeQueryQueryHandler(
        IServiceScopeFactory serviceScopeFactory
        )
    {
        this.ServiceScopeFactory = serviceScopeFactory;
    }

    protected override async Task<Result<DateTime>> HandleRequest(CheckTimeQuery request, CancellationToken cancellationToken)
    {
        using IServiceScope scope = ServiceScopeFactory.CreateScope();
        var service = scope.ServiceProvider.GetRequiredService<ITimeService>();
        return await service.GetServerTime(request, cancellationToken);
    }

    /// <summary>
    /// This is the fallback the base handler returns whenever the request or its sync-error check
    /// throws.
    /// </summary>
    protected override async Task<Result<DateTime>> HandleExceptionResult(Exception ex, CheckTimeQuery request, CancellationToken cancellationToken)
    {
        return await Result<DateTime>.FailureAsync(ex.Message);
    }
}
