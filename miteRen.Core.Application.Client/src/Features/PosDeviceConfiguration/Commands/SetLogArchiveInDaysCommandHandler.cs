/*
 * Passes SetLogArchiveInDaysCommand to SetLogArchiveAfterDays on IPosDeviceConfigurationService,
 * resolved from a new async DI scope. The boolean it returns is wrapped in a Result, and
 * exceptions are turned into failures.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Parameter.Commands;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosDeviceConfiguration.Commands
{
    public class SetLogArchiveInDaysCommandHandler : IRequestHandler<SetLogArchiveInDaysCommand, Result<bool>>
    {
        public SetLogArchiveInDaysCommandHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }

        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<bool>> Handle(SetLogArchiveInDaysCommand request, CancellationToken cancellationToken)
        {
            try
            {
                await using var scope = ServiceScopeFactory.CreateAsyncScope();

                // The day count is not checked here, so any int, zero and negative values
                // included, reaches the service.
                var result = await scope.ServiceProvider.GetRequiredService<IPosDeviceConfigurationService>().SetLogArchiveAfterDays(request, cancellationToken);

                // A false from the service is still reported as a successful Result, so callers
                // must check the value itself.
                return Result<bool>.Success(result);
            }
            catch (Exception ex)
            {
                return Result<bool>.Failure(ex.Message);
            }

        }
    }
}
