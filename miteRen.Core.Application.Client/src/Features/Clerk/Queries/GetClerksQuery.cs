/*
 * Returns all clerks by handing the empty GetClerksQuery to IClerkService in a new scope on each
 * call and passing its Result back unchanged.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Clerk.Queries
{
    public class GetClerksQuery : IRequest<Result<List<ClerkDto>>>
    {
    }

    public class GetClerksQueryHandler : IRequestHandler<GetClerksQuery, Result<List<ClerkDto>>>
    {
        public GetClerksQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<List<ClerkDto>>> Handle(GetClerksQuery request, CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IClerkService>();
            // Unlike the cashier handlers, nothing is caught here, so a service exception reaches
            // the caller of Handle instead of becoming a failed Result.
            return await Task.FromResult(await service.GetClerks(request, cancellationToken));
        }
    }
}
