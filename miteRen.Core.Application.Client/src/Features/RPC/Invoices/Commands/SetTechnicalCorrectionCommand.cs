/*
 * Sends invoices for a technical correction over an authorized RPC and expects the invoices back
 * as a stream.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

public class SetTechnicalCorrectionCommand : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceDto>>>
{
    public List<InvoiceDto> Invoices { get; set; }
}
