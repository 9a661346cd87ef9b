/*
 * Resolves IPosDeviceConfigurationService in a new async DI scope, reads the archive day count
 * through GetLogArchiveAfterDays, and wraps the int in a successful Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Queries
{
    public class GetLogArchiveAfterDaysQueryHandler : IRequestHandler<GetLogArchiveAfterDaysQuery, Result<int>>
    {
        public GetLogArchiveAfterDaysQueryHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<int>> Handle(GetLogArchiveAfterDaysQuery request, CancellationToken cancellationToken)
        {
            try
            {
                await using var scope = ServiceScopeFactory.CreateAsyncScope();

                var result = await scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>().GetLogArchiveAfterDays(request, cancellationToken);

                // Whatever int the service returns, zero included, counts as success. Only a
                // thrown exception yields a failure.
                return Result<int>.Success(result);
            }
            catch (Exception ex)
            {
                // The failure keeps just the exception message.
                return Result<int>.Failure(ex.Message);
            }
        }
    }
}
