using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.Invoice.Services;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using miteRen.Common.Localization;

namespace miteRen.Core.Application.Client.Features.Document.Services
{
    /// <summary>
    /// Draft handling shared by all document types, including the texts shown in the list of
    /// drafts.
    /// </summary>
    public interface IDraftDocumentService<T, TItem> where T : DocumentHeadDto where TItem : DocumentItemDto
    {
        /// <summary>
        /// Raised once a new document has been initialized.
        /// </summary>
        event EventHandler OnNewDocumentInitialized;

        /// <summary>
        /// Get all draft documents
        /// </summary>
        /// <returns>list of draft documents</returns>
        Task<List<T>> GetDraftDocuments();

        /// <summary>
        /// Discard all draft documents
        /// </summary>
        /// <returns>True if discard was succesfull or false</returns>
        Task<bool> DiscardAllDrafts();

        Task<bool> DiscardDraftDocument(string documentId, bool clearComponents = true, bool changeState = true);

        Task<bool> InitializeFromDraftDocument(string documentId, bool lastDraft = false, bool changeState = true, bool clearLastIssued = false, bool emptyDraft = false);

        /// <summary>
        /// Get all items of a selected draft
        /// </summary>
        /// <param name="document">the selected draft</param>
        /// <returns>List of all invoice items</returns>
        List<TItem> GetDraftDocumentItems(T document);

        /// <summary>
        /// creates the correct question text for discarding a draft
        /// </summary>
        /// <param name="draftName"></param>
        /// <returns></returns>
        string DraftDiscardQuestionText(string draftName);


        /// <summary>
        /// Content for button for discarging draft
        /// </summary>
        string DraftDiscardText { get; }

        /// <summary>
        /// Content for button for continuing a draft
        /// </summary>
        string DraftContinueText { get; }

        /// <summary>
        /// Gets the title for the item card in the list of drafts
        /// </summary>
        /// <param name="item">selected draft</param>
        /// <returns>string with title</returns>
        string GetCardTitle(T item);
    }
}
