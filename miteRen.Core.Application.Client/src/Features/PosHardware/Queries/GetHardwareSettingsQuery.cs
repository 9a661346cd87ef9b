/*
 * Reads the settings of one POS device. The handler opens a DI scope for this request, resolves
 * IPosHardwareConfigurationService, awaits GetDeviceSettings with the query and wraps the settings
 * in a Result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries
{
    public class GetHardwareSettingsQuery : IRequest<Result<PosHardwareSettingsDto>>
    {
        /// <summary>
        /// Empty by default; the handler forwards whatever id is set, leaving the lookup and any
        /// not-found handling to the service.
        /// </summary>
        public string DeviceId { get; set; } = string.Empty;
    }

    public class GetHardwareSettingsQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetHardwareSettingsQuery, Result<PosHardwareSettingsDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<PosHardwareSettingsDto>> Handle(GetHardwareSettingsQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
                var data = await service.GetDeviceSettings(request, cancellationToken);

                return await Result<PosHardwareSettingsDto>.SuccessAsync(data);
            }
            catch (System.Exception ex)
            {
                // The scope has already been disposed when this runs, and the exception's type and
                // stack are dropped, so only its message reaches the caller.
                return await Result<PosHardwareSettingsDto>.FailureAsync(ex.Message);
            }
        }
    }
}
