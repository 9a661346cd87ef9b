/*
 * Request and handler for correcting an issued invoice from the invoice data, one payment per
 * payment method and an IssuedInvoiceChangeModel. Unlike the scoped handlers beside it, this
 * handler receives IInvoiceService through its constructor and calls CorrectInvoice directly. It
 * wraps the returned invoice in a success result, and any exception becomes a failure result with
 * the message.
 */
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Services;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class CorrectInvoiceCommand : IRequest<Result<InvoiceDto>>
    {
        public InvoiceDto Invoice { get; set; } = null!;
        /// <summary>
        /// Keyed by payment method, so it holds at most one payment entry per method; it starts
        /// empty rather than null.
        /// </summary>
        public Dictionary<PaymentMethodDto, InvoicePaymentDto> Payments { get; set; } = new Dictionary<PaymentMethodDto, InvoicePaymentDto>();
        public IssuedInvoiceChangeModel Change { get; set; } = null!;
        public int CompoundMode { get; set; } = 0; //posljeCisla djeca se pišu poslije broja //0, = poslije broja 1 =desno
    }

    public class CorrectInvoiceCommandHandler : IRequestHandler<CorrectInvoiceCommand, Result<InvoiceDto>>
    {
        public IInvoiceService InvoiceService { get; set; }

        public CorrectInvoiceCommandHandler(IInvoiceService invoiceService)
        {
            this.InvoiceService = invoiceService;
        }

        public async Task<Result<InvoiceDto>> Handle(CorrectInvoiceCommand request, CancellationToken cancellationToken)
        {
            try
            {
                var invoice = await InvoiceService.CorrectInvoice(request, cancellationToken);                

                return await Result<InvoiceDto>.SuccessAsync(invoice);
            }
            catch (Exception ex)
            {
                return await Result<InvoiceDto>.FailureAsync(ex.Message);
            }
        }
    }
}
