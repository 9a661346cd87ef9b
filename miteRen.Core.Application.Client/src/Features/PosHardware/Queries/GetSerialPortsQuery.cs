/*
 * Lists serial ports as PosDeviceInterfaceValueDto items. The handler resolves
 * IPosHardwareConfigurationService in its own scope, awaits GetSerialPorts with the query and
 * copies the sequence into a List for the Result, or returns a failure result with the exception's
 * message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries
{
    public class GetSerialPortsQuery : IRequest<Result<List<PosDeviceInterfaceValueDto>>>
    {
        /// <summary>
        /// Empty by default and forwarded untouched; the handler itself never reads it.
        /// </summary>
        public string UpdateValue { get; set; } = string.Empty;
    }

    public class GetSerialPortsQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetSerialPortsQuery, Result<List<PosDeviceInterfaceValueDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<List<PosDeviceInterfaceValueDto>>> Handle(GetSerialPortsQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
                var data = await service.GetSerialPorts(request, cancellationToken);
                // Copying to a List inside the try, before the scope is disposed, keeps the
                // enumeration of a lazy sequence within the service's lifetime and brings its
                // errors into the catch below.
                return await Result<List<PosDeviceInterfaceValueDto>>.SuccessAsync(data.ToList());
            }
            catch (System.Exception ex)
            {
                return await Result<List<PosDeviceInterfaceValueDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
