/*
 * Request and handler that unfinish the invoice with the given Id. Within one DI scope the handler
 * calls UnfinishInvoice and then, on the same service instance, SetLoyalityPoints on the invoice
 * it got back, and it returns that second result. If UnfinishInvoice returns null, the loyalty
 * step is skipped and null is wrapped as the success value. Any exception from either call becomes
 * a failure result with the message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class UnfinishInvoiceCommand : IRequest<Result<InvoiceDto>>
    {
        public string Id { get; set; } = string.Empty;
    }

    public class UnfinishInvoiceCommandHandler : IRequestHandler<UnfinishInvoiceCommand, Result<InvoiceDto>>
    {
        public IServiceScopeFactory ServiceScopeFactory { get; }

        public UnfinishInvoiceCommandHandler(IServiceScopeFactory serviceScopeFactory) => ServiceScopeFactory = serviceScopeFactory;

        public async Task<Result<InvoiceDto>> Handle(UnfinishInvoiceCommand request, CancellationToken cancellationToken)
        {
            try
            {
                using var scope = ServiceScopeFactory.CreateScope();

                var service = scope.ServiceProvider.GetRequiredService<IInvoiceService>();
                var invoice = await service.UnfinishInvoice(request, cancellationToken);

                if(invoice != null)
                {
                    // Points are set on the invoice state that the unfinish step returned, so the
                    // two calls must stay in this order.
                    invoice = await service.SetLoyalityPoints(invoice, cancellationToken);
                }

                return await Result<InvoiceDto>.SuccessAsync(invoice);
            }
            catch (Exception ex)
            {
                return await Result<InvoiceDto>.FailureAsync(ex.Message);
            }
        }
    }
}
