/*
 * Loads one configured POS device by its id. The handler resolves IPosHardwareConfigurationService
 * in a fresh scope, passes the query to GetDevice and returns the device in a Result. If any step
 * throws, it returns a failure result with only the exception's message.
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
    public class GetHardwareQuery : IRequest<Result<PosHardwareDto>>
    {
        /// <summary>
        /// Defaults to an empty string, so an unset id reaches the service as an empty string
        /// rather than null; the handler does no check of its own.
        /// </summary>
        public string DeviceId { get; set; } = string.Empty;
    }

    public class GetHardwareQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetHardwareQuery, Result<PosHardwareDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<PosHardwareDto>> Handle(GetHardwareQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
                var data = await service.GetDevice(request, cancellationToken);

                return await Result<PosHardwareDto>.SuccessAsync(data);
            }
            catch (System.Exception ex)
            {
                return await Result<PosHardwareDto>.FailureAsync(ex.Message);
            }
        }
    }
}
