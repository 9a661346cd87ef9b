/*
 * Builds a DevExpress report for one register entry. The handler resolves IRegisterService from a
 * scope made for this request alone, hands it the query holding the entry, and wraps the report in
 * a success result. If any exception is thrown, it returns a failure result holding only the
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
    public class GetEntryReportPDFQuery : IRequest<Result<DevExpress.XtraReports.UI.XtraReport>>
    {
        /// <summary>
        /// Not initialized, so it stays null unless the sender sets it; the handler does not check
        /// it before passing the query on.
        /// </summary>
        public RegisterEntryDto RegisterEntry { get; set; }
    }

    public class GetEntryReportPDFQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetEntryReportPDFQuery, Result<DevExpress.XtraReports.UI.XtraReport>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<DevExpress.XtraReports.UI.XtraReport>> Handle(GetEntryReportPDFQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IRegisterService>();
                var data = await service.GetEntryReportPDF(request, cancellationToken);
                return await Result<DevExpress.XtraReports.UI.XtraReport>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<DevExpress.XtraReports.UI.XtraReport>.FailureAsync(ex.Message);
            }
        }
    }
}
