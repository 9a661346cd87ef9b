/*
 * Returns how many POS hardware devices are configured, as a Result<int>: the handler resolves
 * IPosHardwareConfigurationService in its own scope and relays the answer from GetDeviceCount.
 */
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries
{
    public class GetHardwareConfigCountQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetHardwareCountQuery, Result<int>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<int>> Handle(GetHardwareCountQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                // GetRequiredService throws if the service is not registered; that lands in the
                // catch below like any other error, so the caller sees a failure result, not an
                // exception.
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
                var count = await service.GetDeviceCount(request, cancellationToken);

                return await Result<int>.SuccessAsync(count);
            }
            catch (System.Exception ex)
            {
                return await Result<int>.FailureAsync(ex.Message);
            }
        }
    }
}
