/*
 * Reads a time value from IRemoteTimeService through the mediator, built on BaseRpcHandler. This
 * handler overrides two hooks: HandleRequest, which resolves the service from a new DI scope and
 * returns its Result as is, and HandleExceptionResult, which turns an exception into a failure
 * Result carrying the exception's message.
 */
using miteRen.Common.Models.Grpc;
using miteRen.Common.Models;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.RPC.Time.Queries;

public class GetAdminTimeQuery : AuthorizedRpcBase, IRequest<Result<DateTime>>
{
}
    
    public class GetAdminTimeQueryHandler : BaseRpcHandler<GetAdminTimeQuery, Result<DateTime>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetAdminTimeQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        /// <summary>
        /// The remote call is awaited inside the using block so the scoped service lives until the
        /// answer arrives.
        /// </summary>
        protected override async Task<Result<DateTime>> HandleRequest(GetAdminTimeQuery request, CancellationToken cancellationToken)
        {
            using (var scope = ServiceScopeFactory.CreateScope())
            {
                var service = scope.ServiceProvider.GetRequiredService<IRemoteTimeService>();
                return await service.GetAdminTime(request, cancellationToken);
            }
        }

        /// <summary>
        /// Produces the failure Result for an exception; the request and cancellation token are not
        /// used in building it.
        /// </summary>
        protected override async Task<Result<DateTime>> HandleExceptionResult(Exception ex, GetAdminTimeQuery request, CancellationToken cancellationToken)
        {
            return await Result<DateTime>.FailureAsync(ex.Message);
        }
    }
