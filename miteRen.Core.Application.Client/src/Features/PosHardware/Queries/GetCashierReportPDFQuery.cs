/*
 * Builds a cashier report as a DevExpress XtraReport for an optional date range through MediatR.
 * The query carries the bounds. Its handler opens a DI scope for this call alone, resolves
 * IRegisterService, passes the whole query to GetCashierReportPDF and wraps the report in a
 * Result. Any exception, cancellation included, becomes a failure result that carries only its
 * message.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Register.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries
{
    public class GetCashierReportPDFQuery : IRequest<Result<DevExpress.XtraReports.UI.XtraReport>>
    {
        /// <summary>
        /// Both bounds may be null; the handler forwards them unchecked, so what an absent bound
        /// means is decided by the register service.
        /// </summary>
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }

    public class GetCashierReportPDFQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetCashierReportPDFQuery, Result<DevExpress.XtraReports.UI.XtraReport>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<DevExpress.XtraReports.UI.XtraReport>> Handle(GetCashierReportPDFQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                // GetRequiredService throws when IRegisterService is not registered, and the catch
                // below turns that into a failure result as well.
                var service = scope.ServiceProvider.GetRequiredService<IRegisterService>();
                var data = await service.GetCashierReportPDF(request, cancellationToken);
                // The report is awaited until built; a faulted task arrives here as its
                // original exception.
                return await Result<DevExpress.XtraReports.UI.XtraReport>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<DevExpress.XtraReports.UI.XtraReport>.FailureAsync(ex.Message);
            }
        }
    }
}
