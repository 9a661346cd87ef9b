/*
 * Lists configured POS hardware as PosHardwareDto items. The query carries five provider flags and
 * an optional device type. The handler passes the query whole to GetDeviceList of a scoped
 * IPosHardwareConfigurationService and returns the list in a Result, or a failure result with the
 * exception's message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services;
using miteRen.Device.Common.Enums;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries
{
    public class GetHardwareListQuery : IRequest<Result<IEnumerable<PosHardwareDto>>>
    {
        /// <summary>
        /// Every flag defaults to false, so a caller that sets none sends a query with all five
        /// off; what each flag selects is decided by the service, not here.
        /// </summary>
        public bool PosTerminalEnabled { get; set; } = false;
        public bool BankartEnabled { get; set; } = false;
        public bool SIXPaymentsEnabled { get; set; } = false;
        public bool LannezoEnabled { get; set; } = false;
        public bool MonriEnabled { get; set; } = false;
        /// <summary>
        /// Null when unset; the handler forwards it as is.
        /// </summary>
        public PosDeviceType? DeviceType { get; set; }
    }

    public class GetHardwareListQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetHardwareListQuery, Result<IEnumerable<PosHardwareDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;
        
        public async Task<Result<IEnumerable<PosHardwareDto>>> Handle(GetHardwareListQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IPosHardwareConfigurationService>();
                var data = service.GetDeviceList(request, cancellationToken);
                // The list is awaited while the scope is still open; blocking on it here would hold
                // the caller's thread that the list's own continuations may need.
                return await Result<IEnumerable<PosHardwareDto>>.SuccessAsync(await data);
            }
            catch (System.Exception ex)
            {
                // A fault in the listing task is rethrown at the await and caught here, after the
                // scope has already been disposed.
                return await Result<IEnumerable<PosHardwareDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
