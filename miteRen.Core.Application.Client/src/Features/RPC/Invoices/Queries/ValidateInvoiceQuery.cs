/*
 * Carries an invoice to validate as an authorized RPC request whose MediatR response is a Result
 * without a payload.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Queries
{
    public class ValidateInvoiceQuery : AuthorizedRpcBase, IRequest<Result>
    {
        public InvoiceDto Invoice { get; set; }
    }
}
