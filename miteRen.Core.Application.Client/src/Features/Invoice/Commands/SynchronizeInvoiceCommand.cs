/*
 * Request and handler that pass a batch of invoices to IInvoiceService.SynchronizeInvoices inside
 * a new DI scope and return the service's Result as it is. Exceptions become a failure result
 * carrying the message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class SynchronizeInvoiceCommand : IRequest<Result<bool>>
    {
        /// <summary>
        /// Not initialized, so it is null rather than an empty list unless the sender sets it; how
        /// an empty batch is treated is up to the service.
        /// </summary>
        public List<InvoiceDto> Invoices { get; set; }
    }

    public class SynchronizeInvoiceCommandHandler : IRequestHandler<SynchronizeInvoiceCommand, Result<bool>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public SynchronizeInvoiceCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<bool>> Handle(SynchronizeInvoiceCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
                return await service.SynchronizeInvoices(command, cancellationToken);
            }
            catch (Exception ex)
            {
                return await Result<bool>.FailureAsync(ex.Message);
            }
        }
    }
}
