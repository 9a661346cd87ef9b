/*
 * Applies a hardware settings update through the hardware configuration service, resolved from a
 * new scope per command, and returns the service's boolean answer in a Result.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Services;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.PosHardware.Commands
{
    public class UpdateHardwareSettingsCommandHandler : IRequestHandler<UpdateHardwareSettingsCommand, Result<bool>>
    {
        public UpdateHardwareSettingsCommandHandler(IServiceScopeFactory serviceScopeFactory)
        {
            ServiceScopeFactory = serviceScopeFactory;
        }
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public async Task<Result<bool>> Handle(UpdateHardwareSettingsCommand request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();
                {
                    var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
                    // A false answer is still reported as success data; only an exception turns
                    // into a failed Result.
                    bool isOk = await service.UpdateDeviceSettings(request, cancellationToken);
                    return await Result<bool>.SuccessAsync(isOk);
                }
            }
            catch (Exception ex)
            {
                // The caught exception's message is kept, while its type and stack trace are
                // dropped.
                return await Result<bool>.FailureAsync(ex.Message);
            }
        }
    }
}
