/*
 * Loads the invoices of one register entry. The handler resolves IRegisterService in a fresh
 * scope, passes the query carrying the entry to GetRegisterEntryInvoices and wraps the list in a
 * Result, or a failure result holding the exception's message.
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
    public class GetRegisterEntryInvoicesQuery : IRequest<Result<List<RegisterInvoiceDto>>>
    {
        /// <summary>
        /// Left null unless the sender sets it; the handler passes the query on without checking
        /// it, so the service alone decides how a missing entry is treated.
        /// </summary>
        public RegisterEntryDto Entry { get; set; }
    }

    public class GetRegisterEntryInvoicesQueryHandler(IServiceScopeFactory serviceScopeFactory) : IRequestHandler<GetRegisterEntryInvoicesQuery, Result<List<RegisterInvoiceDto>>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; } = serviceScopeFactory;

        public async Task<Result<List<RegisterInvoiceDto>>> Handle(GetRegisterEntryInvoicesQuery request, CancellationToken cancellationToken)
        {
            try
            {
                using IServiceScope scope = ServiceScopeFactory.CreateScope();
                var service = scope.ServiceProvider.GetRequiredService<IRegisterService>();
                var data = await service.GetRegisterEntryInvoices(request, cancellationToken);
                return await Result<List<RegisterInvoiceDto>>.SuccessAsync(data);
            }
            catch (Exception ex)
            {
                return await Result<List<RegisterInvoiceDto>>.FailureAsync(ex.Message);
            }
        }
    }
}
