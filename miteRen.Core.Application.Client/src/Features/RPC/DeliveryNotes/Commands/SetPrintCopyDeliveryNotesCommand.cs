/*
 * Carries print-copy updates for a list of delivery notes in an authorized RPC request whose reply
 * is a stream of those updates.
 */
using MediatR;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using miteRen.Common.Models.Grpc;

namespace miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Commands;

public class SetPrintCopyDeliveryNotesCommand : AuthorizedRpcBase, IRequest<Result<IAsyncEnumerable<DeliveryNoteUpdatePrintCopyDto>>>
{
    public List<DeliveryNoteUpdatePrintCopyDto> DeliveryNotes { get; set; }
}
