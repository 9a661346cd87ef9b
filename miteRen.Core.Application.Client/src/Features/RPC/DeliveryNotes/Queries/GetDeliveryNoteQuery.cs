/*
 * Identifies a single delivery note by year, document number and accounting book group for an
 * authorized RPC lookup.
 */
using MediatR;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;

public class GetDeliveryNoteQuery : AuthorizedRpcBase, IRequest<Result<DeliveryNoteDto>>
{
    public int DocumentYear { get; set; }
    public string DocumentNumber { get; set; } = string.Empty;
    public string AccountingBookGroup { get; set; } = string.Empty;
}
