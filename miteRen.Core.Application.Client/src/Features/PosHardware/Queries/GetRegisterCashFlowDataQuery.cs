/*
 * Fetches register invoices for a date range. The query names a register by id and code, and the
 * handler passes it to GetRegisterInvoiceData of a scoped IRegisterService. It wraps the returned
 * list in a Result and turns any exception into a failure result with its message.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Register.Services;

namespace miteRen.Core.Application.Client.Features.PosHardware.Queries
{
    public class GetRegisterCashFlowDataQuery : IRequest<Result<List<RegisterInvoiceDto>>>
    {
        /// <summary>
        /// ForDate has no default and may be null. ToDate defaults to DateTime.Today, the local
        /// date at midnight taken when the query object is created, so a query built at 23:59 and
        /// sent at 00:01 keeps the earlier day as its end.
        /// </summary>
        public DateTime? ForDate { get; set; }
        public DateTime? ToDate { get; set; } = DateTime.Today;
        public string RegisterId { get; set; } = string.Empty;
        public string RegisterCode { get; set; } = string.Empty;
    }

    public class GetRegisterCashFlowDataQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetRegisterCashFlowDataQuery, Result<List<RegisterInvoiceDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<List<RegisterInvoiceDto>>> Handle(GetRegisterCashFlowDataQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IRegisterService>();
                var data = service.GetRegisterInvoiceData(request, cancellationToken);
                return await Result<List<RegisterInvoiceDto>>.SuccessAsync(data.Result);
            }
            catch (Exception ex)
            {
                return await Result<List<RegisterInvoiceDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
