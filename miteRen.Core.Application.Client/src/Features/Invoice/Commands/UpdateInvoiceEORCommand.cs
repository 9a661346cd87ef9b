/*
 * Request carrying an invoice Id with EOR and ZOI strings, all empty by default, plus a
 * RequiresSync flag that defaults to false.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class UpdateInvoiceEORCommand : IRequest<Result<bool>>
    {
        public string Id { get; set; } = string.Empty;
        public string EOR { get; set; } = string.Empty;
        public string ZOI { get; set; } = string.Empty;
        public bool RequiresSync { get; set; } = false;
    }
}
