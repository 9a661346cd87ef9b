/*
 * Command naming the invoice, by InvoiceId, whose payment change is to be reverted; the id
 * defaults to an empty string.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class RevertPaymentChangeCommand : IRequest<Result>
    {
        public string InvoiceId { get; set; } = string.Empty;
    }

}
