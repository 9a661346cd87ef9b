/*
 * Lists printers as PosDeviceInterfaceValueDto items. The handler resolves
 * IPosHardwareConfigurationService in its own scope, passes the query to GetPrinters and copies
 * the returned sequence into a List to match the declared result type.
 */
using System;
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
    public class GetPrintersQuery : IRequest<Result<List<PosDeviceInterfaceValueDto>>>
    {
        /// <summary>
        /// Forwarded to the service untouched; how it affects the list is decided there.
        /// </summary>
        public string UpdateValue { get; set; } = string.Empty;
    }

    public class GetPrintersQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetPrintersQuery, Result<List<PosDeviceInterfaceValueDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<List<PosDeviceInterfaceValueDto>>> Handle(GetPrintersQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
                var data = await service.GetPrinters(request, cancellationToken);
                // ToList runs inside the try while the scope is still open, so a lazy sequence is
                // enumerated before the service is disposed, and any error it raises becomes a
                // failure result.
                return await Result<List<PosDeviceInterfaceValueDto>>.SuccessAsync(data.ToList());
            }
            catch (System.Exception ex)
            {
                return await Result<List<PosDeviceInterfaceValueDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
