/*
 * Carries a list of InvoiceUpdateRegisterDto items as an authorized request answered by a Result
 * holding a stream of the same type.
 */
using miteRen.Common.Models;
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models.Grpc;
using System.Collections.Generic;

namespace miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

public class SetRegisterInvoicesCommand : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<InvoiceUpdateRegisterDto>>>
{
    public List<InvoiceUpdateRegisterDto> Invoices { get; set; }
}
