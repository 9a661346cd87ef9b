/*
 * Defines the asynchronous operations on delivery notes: numbering, creating a draft, adding,
 * updating and removing items and advances, editing header data and texts, finishing or saving,
 * listing drafts and pages, and synchronizing notes. Each member takes one query or command object
 * plus a CancellationToken that defaults to none. Outcomes come back in three shapes: a bool flag,
 * a Result or Result<T> wrapper, or the DTO itself, so callers must check each shape differently.
 * Component items are the one streamed result and are returned as IAsyncEnumerable.
 */
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.DeliveryNote;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.DeliveryNote.Commands;
using miteRen.Core.Application.Client.Features.DeliveryNote.DTOs;
using miteRen.Core.Application.Client.Features.DeliveryNote.Queries;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Common.Models;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.DeliveryNote.Services
{
    public interface IDeliveryNoteService
    {

        Task<DeliveryNoteNumberDto> GetDeliveryNoteNumber(GetDeliveryNoteNumberQuery query, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the created note inside a Result, so a failure can be reported without a DTO;
        /// FinishDeliveryNote and SaveDeliveryNote, by contrast, return the DTO directly.
        /// </summary>
        Task<Result<DeliveryNoteDto>> NewDeliveryNote(NewDeliveryNoteCommand command, CancellationToken cancellationToken = default);

        Task<Result<DeliveryNoteItemDto>> AddDeliveryNoteItem(AddDeliveryNoteItemCommand command, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unlike AddDeliveryNoteItem, returns the item DTO itself rather than a Result wrapper.
        /// </summary>
        Task<DeliveryNoteItemDto> UpdateDeliveryNoteItem(UpdateDeliveryNoteItemCommand command, CancellationToken cancellationToken = default);

        Task<bool> RemoveDeliveryNoteItem(RemoveDeliveryNoteItemCommand command, CancellationToken cancellationToken = default);

        Task<DocumentPrintCopyDto> AddDeliveryNotePrintCopy(AddDeliveryNotePrintCopyCommand command, CancellationToken cancellationToken = default);

        Task<List<DeliveryNoteDto>> GetDraftDeliveryNotes(GetDraftDeliveryNotesQuery query, CancellationToken cancellationToken = default);

        Task<DeliveryNoteDto> GetDraftDeliveryNote(GetDraftDeliveryNoteQuery query, CancellationToken cancellationToken = default);

        Task<List<DeliveryNoteDto>> GetEmptyDraftDeliveryNotes(GetEmptyDraftDeliveryNotesQuery query, CancellationToken cancellationToken = default);

        Task<bool> DiscardDraftDeliveryNote(DiscardDraftDeliveryNoteCommand command, CancellationToken cancellationToken = default);

        /// <summary>
        /// The three advance operations share the Result type; only adding also carries a string
        /// value.
        /// </summary>
        Task<Result<string>> AddAdvanceToDeliveryNote(AddAdvanceToDeliveryNoteCommand command, CancellationToken cancellationToken = default);

        Task<Result> RemoveDeliveryNoteAdvance(RemoveDeliveryNoteAdvanceCommand command, CancellationToken cancellationToken = default);

        Task<Result> EditDeliveryNoteAdvance(EditDeliveryNoteAdvanceCommand command, CancellationToken cancellationToken = default);

        Task<bool> UpdateDeliveryNoteLegalPerson(UpdateDeliveryNoteLegalPersonCommand command, CancellationToken cancellationToken = default);

        Task<bool> UpdateDeliveryNoteDraftName(UpdateDeliveryNoteDraftNameCommand command, CancellationToken cancellationToken = default);

        Task<bool> UpdateDeliveryNote(UpdateDeliveryNoteCommand command, CancellationToken cancellationToken = default);

        Task<bool> UpdateDeliveryNoteTexts(UpdateDeliveryNoteTextsCommand command, CancellationToken cancellationToken = default);

        /// <summary>
        /// Streams the component items of a note; callers iterate with await foreach and pass the
        /// token as an argument.
        /// </summary>
        IAsyncEnumerable<DeliveryNoteItemDto> GetComponentItems(GetDeliveryNoteComponentItemsQuery query, CancellationToken cancellationToken = default);

        Task<DeliveryNoteDto> FinishDeliveryNote(FinishDeliveryNoteCommand command, CancellationToken cancellationToken = default);

        Task<DeliveryNoteDto> SaveDeliveryNote(SaveDeliveryNoteCommand command, CancellationToken cancellationToken = default);

        /// <summary>
        /// The return type is nullable, so callers must handle a null note.
        /// </summary>
        Task<DeliveryNoteDto?> GetLocalDeliveryNote(GetLocalDeliveryNoteQuery command, CancellationToken cancellationToken = default);

        Task<IEnumerable<DeliveryNoteDto>> GetDeliveryNotesWithTempId(GetTempDeliveryNotesQuery request, CancellationToken cancellationToken = default);
        /// <summary>
        /// TriggerSynchronization and SynchronizeDeliveryNotes both answer with a bool carried
        /// inside a Result, not with a bare bool like the update methods.
        /// </summary>
        Task<Result<bool>> TriggerSynchronization(SynchronizationDeliveryNoteTriggerCommand command, CancellationToken cancellationToken = default);

        Task<Result<bool>> SynchronizeDeliveryNotes(SynchronizeDeliveryNoteCommand command, CancellationToken cancellationToken = default);
        Task<Result> GetExisitingDeliveryNotes(GetExistingDeliveryNotesQuery request, CancellationToken cancellationToken = default);

        Task<DeliveryNoteListModel> GetPagedDeliveryNotes(GetPagedDeliveryNotesQuery query, CancellationToken cancellationToken = default);

        Task<int> GetNextDraftNumber(GetDeliveryNoteNextDraftNumberQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// Reports its outcome as a plain bool, the same shape as the legal-person, draft-name and
        /// text updates.
        /// </summary>
        Task<bool> SetDeliveryNoteEditing(SetDeliveryNoteEditingCommand command, CancellationToken cancellationToken = default);
    }
}
