/*
 * Sends void updates for invoices over an authorized RPC, optionally requesting invoice numbers,
 * and expects a streamed reply.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

public class SetVoidInvoicesCommand : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceUpdateVoidDto>>>
{
    public List<InvoiceUpdateVoidDto> Invoices { get; set; }
    public bool RequestInvoiceNumber { get; set; }
}
