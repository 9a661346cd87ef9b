/*
 * Fetches the POS printer types. The query has no fields, and its handler opens a scope, resolves
 * IPosHardwareConfigurationService, awaits GetPrinterTypes and wraps the returned sequence in a
 * Result.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries
{
    /// <summary>
    /// Carries no data; it exists so MediatR can route the request to the handler below.
    /// </summary>
    public class GetHardwarePrinterTypeListQuery : IRequest<Result<IEnumerable<PosHardwarePrinterTypeDto>>>
    {
    }

    public class GetHardwarePrinterTypeListQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetHardwarePrinterTypeListQuery, Result<IEnumerable<PosHardwarePrinterTypeDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<IEnumerable<PosHardwarePrinterTypeDto>>> Handle(GetHardwarePrinterTypeListQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
                var data = await service.GetPrinterTypes(request, cancellationToken);
                return await Result<IEnumerable<PosHardwarePrinterTypeDto>>.SuccessAsync(data);
            }
            catch (System.Exception ex)
            {
                // Because every exception is caught, a cancelled token also yields a failure
                // result with the cancellation message instead of an exception the caller must
                // handle.
                return await Result<IEnumerable<PosHardwarePrinterTypeDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
