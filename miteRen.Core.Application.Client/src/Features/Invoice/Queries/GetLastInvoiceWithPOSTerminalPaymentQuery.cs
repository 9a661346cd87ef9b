/*
 * Declares a request with no properties whose response is a Result holding an InvoiceDto.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    public class GetLastInvoiceWithPOSTerminalPaymentQuery : IRequest<Result<InvoiceDto>>
    {

    }
}
