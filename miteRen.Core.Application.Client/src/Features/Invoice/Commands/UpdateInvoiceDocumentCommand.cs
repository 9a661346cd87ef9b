/*
 * Command carrying an invoice Id and the Document string to store for it, both empty by default;
 * answered with Result<bool>.
 */
using MediatR;
using miteRen.Common.Models;

namespace miteRen.Core.Application.Client.Features.Invoice.Commands
{
    public class UpdateInvoiceDocumentCommand : IRequest<Result<bool>>
    {
        public string Id { get; set; } = string.Empty;
        public string Document { get; set; } = string.Empty;
    }
}
