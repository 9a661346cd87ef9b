/*
 * Resolves IAnalyticService in a fresh scope on each call and returns its Result list of
 * AnalyticDto unchanged, so the scope and any scoped services it resolved live for only one Handle
 * call.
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

namespace miteRen.Core.Application.Client.Features.Analytic.Queries
{
    public class GetAnalyticsQuery : IRequest<Result<List<AnalyticDto>>>
    {
    }

    public class GetAnalyticsQueryHandler : IRequestHandler<GetAnalyticsQuery, Result<List<AnalyticDto>>>
    {
        public GetAnalyticsQueryHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<List<AnalyticDto>>> Handle(GetAnalyticsQuery request, CancellationToken cancellationToken)
        {
            using var scope = ServiceScopeFactory.CreateScope();
            var service = scope.ServiceProvider.GetRequiredService<IAnalyticService>();
            // There is no try/catch, so an exception from GetAnalytics propagates out of Handle
            // rather than becoming a failed Result.
            return await Task.FromResult(await service.GetAnalytics(request, cancellationToken));
        }
    }
}
