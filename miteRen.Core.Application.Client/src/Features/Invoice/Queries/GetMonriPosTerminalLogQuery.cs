/*
 * Query for one invoice's POS terminal log entry, selected by InvoiceId and TransactionSequence,
 * both empty strings by default.
 */
using MediatR;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.Invoice.Queries
{
    public class GetMonriPosTerminalLogQuery : IRequest<Result<InvoiceMonriPosTerminalLogDto>>
    {
        public string InvoiceId { get; set; } = string.Empty;
        public string TransactionSequence { get; set; } = string.Empty;
    }
}
