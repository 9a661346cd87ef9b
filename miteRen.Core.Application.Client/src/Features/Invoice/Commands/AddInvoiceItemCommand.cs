/*
 * Request and handler for adding an item to an invoice. The handler resolves IInvoiceService from
 * a new DI scope and returns that service's own Result unchanged, so any failure the service
 * reports passes through as it is. Only thrown exceptions are turned into a failure result holding
 * the message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class AddInvoiceItemCommand : IRequest<Result<InvoiceItemDto>>
    {
        public InvoiceItemDto InvoiceItemDto { get; set; }
        public string CompoundId { get; set; }
    }

    public class AddInvoiceItemCommandHandler : IRequestHandler<AddInvoiceItemCommand, Result<InvoiceItemDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public AddInvoiceItemCommandHandler(IServiceScopeFactory serviceScopeFactory) =>
              ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<InvoiceItemDto>> Handle(AddInvoiceItemCommand command, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();

                // Awaiting inside the using block keeps the scope, and the service resolved from
                // it, alive until the call has finished.
                return await service.AddInvoiceItem(command, cancellationToken);
            }
            catch (Exception ex)
            {
                return await Result<InvoiceItemDto>.FailureAsync(ex.Message);
            }
        }
    }
}
