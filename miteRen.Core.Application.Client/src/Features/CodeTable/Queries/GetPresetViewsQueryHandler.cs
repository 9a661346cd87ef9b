/*
 * Handles GetPresetViewsQuery by opening a new DI scope, resolving IPresetViewService from it, and
 * passing the whole request to GetItems. It wraps the returned list in a success Result.
 */
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.CodeTable.Services;
using MediatR;
using Microsoft.Extensions.DependencyInjection;

namespace miteRen.Core.Application.Client.Features.CodeTable.Queries
{
    public class GetPresetViewsQueryHandler : IRequestHandler<GetPresetViewsQuery, Result<List<PresetViewDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public GetPresetViewsQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public async Task<Result<List<PresetViewDto>>> Handle(GetPresetViewsQuery request, CancellationToken cancellationToken)
        {
            // The scope is disposed when Handle returns, which is after the awaited service call,
            // so the scoped service lives for exactly one request.
            using var scope = ServiceScopeFactory.CreateScope();

            try
            {
                var service = scope.ServiceProvider.GetRequiredService<IPresetViewService>();
                var presetViews = await service.GetItems(request, cancellationToken);
                return await Result<List<PresetViewDto>>.SuccessAsync(presetViews);
            }
            catch (Exception ex)
            {
                // Any exception, including a cancellation, becomes a failure Result that carries
                // only the message.
                return await Result<List<PresetViewDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
