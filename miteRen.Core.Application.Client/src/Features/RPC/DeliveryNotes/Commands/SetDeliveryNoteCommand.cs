/*
 * Sends a list of delivery notes over an authorized RPC, optionally asking for delivery note
 * numbers, and gets the processed notes back as a stream.
 */
using MediatR;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Commands;

public class SetDeliveryNoteCommand : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<DeliveryNoteDto>>>
{
    public List<DeliveryNoteDto> DeliveryNotes { get; set; }
    public bool RequestDeliveryNoteNumber { get; set; }
}
