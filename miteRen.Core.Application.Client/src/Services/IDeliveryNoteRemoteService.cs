/*
 * Remote calls for delivery notes. List and single-note reads return tasks, while setting notes
 * and print copies streams results back as async sequences.
 */
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Queries;
using miteRen.Core.Application.Client.Features.RPC.DeliveryNotes.Commands;

namespace miteRen.Core.Application.Client.Services;

public interface IDeliveryNoteRemoteService
{
    Task<DeliveryNoteListModel> GetDeliveryNotes(GetDeliveryNotesQuery query, CancellationToken cancellationToken = default);
    IAsyncEnumerable<DeliveryNoteDto> SetDeliveryNotes(SetDeliveryNoteCommand command, CancellationToken cancellationToken = default);
    /// <summary>
    /// This command parameter is nullable, unlike the other methods' arguments, and the stream
    /// yields print-copy update DTOs rather than full notes.
    /// </summary>
    IAsyncEnumerable<DeliveryNoteUpdatePrintCopyDto> SetPrintCopyDeliveryNotes(SetPrintCopyDeliveryNotesCommand? request, CancellationToken cancellationToken = default);
    Task<DeliveryNoteDto> GetDeliveryNote(GetDeliveryNoteQuery query, CancellationToken cancellationToken = default);
    /// <summary>
    /// SetDeliveryNoteEditing returns a plain Result with no payload.
    /// </summary>
    Task<Result> SetDeliveryNoteEditing(SetDeliveryNoteEditingCommand command, CancellationToken cancellationToken = default);
}
