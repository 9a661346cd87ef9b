/*
 * Defines the invoice operations: numbering, creating drafts and changing their items, listing
 * drafts, pages and remote results, and finishing, correcting or unfinishing invoices. It also
 * covers recording fiscal, payment and POS terminal data and synchronizing invoices. Most members
 * take one query or command object and an optional CancellationToken, but several take an
 * InvoiceDto directly and accept no token. Outcomes come back as a bool, a nullable bool, a Result
 * or Result<T>, a DTO or a nullable DTO, so each call site must check its own shape. Component
 * items and remote invoices are streamed as IAsyncEnumerable.
 */
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.Invoice.DTOs;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Features.Invoice.Services
{
    public interface IInvoiceService
    {

        /// <summary>
        /// The result is nullable, so callers must handle a null number.
        /// </summary>
        Task<InvoiceNumberDto?> GetInvoiceNumber(GetInvoiceNumberQuery query, CancellationToken cancellationToken = default);

        Task<bool> NewInvoice(NewInvoiceCommand command, CancellationToken cancellationToken = default);

        /// <summary>
        /// Adding an item returns it inside a Result, whereas updating and removing items report
        /// only a bool.
        /// </summary>
        Task<Result<InvoiceItemDto>> AddInvoiceItem(AddInvoiceItemCommand command, CancellationToken cancellationToken = default);

        Task<bool> UpdateInvoiceItem(UpdateInvoiceItemCommand command, CancellationToken cancellationToken = default);

        Task<bool> RemoveInvoiceItem(RemoveInvoiceItemCommand command, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get count of all drafts
        /// </summary>
        /// <param name="query"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<int> GetNumberOfDraftInvoices(GetNumberOfDraftInvoicesQuery query, CancellationToken cancellationToken = default);

        Task<List<InvoiceDto>> GetDraftInvoices(GetDraftInvoicesQuery query, CancellationToken cancellationToken = default);

        Task<List<InvoiceDto>> GetEmptyDraftInvoices(GetEmptyDraftInvoicesQuery query, CancellationToken cancellationToken = default);

        Task<List<InvoiceDto>> GetInvoices(GetInvoicesQuery query, CancellationToken cancellationToken = default);

        Task<InvoiceListModel> GetPagedInvoices(GetPagedInvoicesQuery query, CancellationToken cancellationToken = default);

        Task<InvoiceDto> GetInvoice(GetInvoiceQuery query, CancellationToken cancellationToken = default);

        Task<bool> DiscardDraftInvoice(DiscardDraftInvoiceCommand command, CancellationToken cancellationToken = default);

        Task<InvoiceDto> GetDraftInvoice(GetDraftInvoiceQuery query, CancellationToken cancellationToken = default);

        /// <summary>
        /// FinishInvoice and FinishInvoiceAsIs take the same command type and both return the
        /// invoice DTO; the caller picks the behaviour by choosing which method to call.
        /// </summary>
        Task<InvoiceDto> FinishInvoice(FinishInvoiceCommand command, CancellationToken cancellationToken = default);

        Task<InvoiceDto> FinishInvoiceAsIs(FinishInvoiceCommand command, CancellationToken cancellationToken = default);

        Task<InvoiceDto> CorrectInvoice(CorrectInvoiceCommand command, CancellationToken cancellationToken = default);

        /// <summary>
        /// Takes and returns an InvoiceDto instead of a command, so the caller passes the whole
        /// invoice and continues with the returned one.
        /// </summary>
        Task<InvoiceDto> SetLoyalityPoints(InvoiceDto invoice, CancellationToken cancellationToken = default);

        Task<InvoiceDto> UnfinishInvoice(UnfinishInvoiceCommand request, CancellationToken cancellationToken = default);

        Task<bool> UpdateInvoiceEOR(UpdateInvoiceEORCommand command, CancellationToken cancellationToken = default);

        Task<bool> UpdateInvoiceHeaderFooterDescription(UpdateInvoiceHeaderFooterDescriptionCommand command, CancellationToken cancellationToken = default);

        Task<bool> UpdateInvoiceReferenceConnection(UpdateInvoiceReferenceConnectionCommand command, CancellationToken cancellationToken = default);

        /// <summary>
        /// Like UpdateInvoicePayments, InsertVoidChange, UpdateDiscount and the terminal log
        /// methods, this takes the InvoiceDto directly and no cancellation token, so the call
        /// cannot be cancelled through its signature.
        /// </summary>
        Task<bool> SetItemReturnReason(InvoiceDto Invoice, string Reason);

        Task<DocumentPrintCopyDto> AddInvoicePrintCopy(AddInvoicePrintCopyCommand command, CancellationToken cancellationToken = default);

        /// <summary>
        /// The counter is nullable, so a null result has to be handled separately from zero.
        /// </summary>
        Task<int?> GetInvoicePrintCopyCounter(GetInvoicePrintCopyCounterCommand command, CancellationToken cancellationToken = default);

        Task<bool> UpdateInvoiceLegalPerson(UpdateInvoiceLegalPersonCommand command, CancellationToken cancellationToken = default);

        Task<bool> UpdateInvoiceDraftName(UpdateInvoiceDraftNameCommand command, CancellationToken cancellationToken = default);

        Task<IEnumerable<InvoiceDto>> GetInvoiceWithTempId(GetTempInvoicesQuery query, CancellationToken cancellationToken = default);

        /// <summary>
        /// TriggerSynchronization and SynchronizeInvoices both answer with a bool carried inside a
        /// Result.
        /// </summary>
        Task<Result<bool>> TriggerSynchronization(SynchronizationInvoiceTriggerCommand command, CancellationToken cancellationToken = default);

        Task<Result<bool>> SynchronizeInvoices(SynchronizeInvoiceCommand query, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the count wrapped in a Result, unlike GetUnsynchronizedInvoiceCount, which
        /// returns a bare int.
        /// </summary>
        Task<Result<int>> GetNumberOfUnfiscalizedInvoices(GetNumberOfUnfiscalizedInvoicesQuery query, CancellationToken cancellationToken = default);

        Task<List<InvoiceDto>> GetUnfiscalizedInvoices(GetUnfiscalizedInvoicesQuery query, CancellationToken cancellationToken = default);

        Task<bool> UpdateInvoicePayments(InvoiceDto Invoice, IssuedInvoiceChangeModel change);

        Task<bool> InsertVoidChange(InvoiceDto Invoice, IssuedInvoiceChangeModel change);

        Task<bool> UpdateInvoiceRef(InvoiceDto Invoice);

        Task<Result> GetExisitingInvoices(GetExistingInvoicesQuery query, CancellationToken cancellationToken = default);

        /// <summary>
        /// Repairs fiscal data (EOR/ZOI) the back end is missing for invoices fiscalized here; the
        /// tally is returned even when the repair fails or the back end does not support it.
        /// </summary>
        Task<Result<SyncEorZoiResultDto>> SyncEORZOI(CancellationToken cancellationToken = default);

        IAsyncEnumerable<InvoiceDto> GetRemoteInvoices(GetRemoteInvoicesQuery request, CancellationToken cancellationToken = default);

        Task<bool> UpdateDiscount(InvoiceDto invoice);

        /// <summary>
        /// Gives a three-state answer of true, false or null, so callers must treat null as a
        /// distinct case.
        /// </summary>
        Task<bool?> IsFullVoid(InvoiceDto Invoice);

        IAsyncEnumerable<InvoiceItemDto> GetComponentItems(GetInvoiceComponentItemsQuery query, CancellationToken cancellationToken = default);

        Task<bool> UpdateInvoiceTerminalData(InvoiceDto Invoice);

        Task<bool> UpdateInvoiceCloseCustomerOrderType(InvoiceDto Invoice);

        /// <summary>
        /// These four overloads differ only in the log type. The compiler picks one from the static
        /// type of the log argument, so a log held in a variable of a base type binds to the
        /// overload for that type, if one exists.
        /// </summary>
        Task<bool> AddInvoiceTerminalLog(InvoiceDto Invoice, InvoicePosTerminalLogDto Log);

        Task<bool> AddInvoiceTerminalLog(InvoiceDto Invoice, InvoiceSIXPaymentsPosTerminalLogDto Log);

        Task<bool> AddInvoiceTerminalLog(InvoiceDto Invoice, InvoiceLannezoPosTerminalLogDto Log);
        Task<bool> AddInvoiceTerminalLog(InvoiceDto Invoice, InvoiceMonriPosTerminalLogDto Log);

        /// <summary>
        /// Takes the same query type as GetRemoteInvoices, but its token has no default and the
        /// stream may yield null elements.
        /// </summary>
        IAsyncEnumerable<InvoiceDto?> SearchRemoteInvoices(GetRemoteInvoicesQuery request, CancellationToken cancellationToken);

        Task<FURSNumberStatusDto?> GetLastFURSNumberStatus(GetFURSNumberStatusQuery query, CancellationToken cancellationToken = default);

        Task<List<InvoiceDto>> GetInvoicesWithIssues();

        /// <summary>
        /// Returns a bare Task with no token and no outcome value, so there is no success flag to
        /// check.
        /// </summary>
        Task SetMissingPrintCopies();
        Task<InvoiceDto?> GetLastInvoiceWithPOSTerminalPayment(GetLastInvoiceWithPOSTerminalPaymentQuery request, CancellationToken cancellationToken = default);

        Task<List<VoucherDto>?> GetVoucherItems(GetVoucherItemsQuery request, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns a POS terminal log DTO inside a Result, while GetInvoicePosTerminalLog returns a
        /// nullable Monri log directly.
        /// </summary>
        Task<Result<InvoicePosTerminalLogDto>> SetPosTerminalLog(SetPOSTerminalLogCommand command, CancellationToken cancellationToken = default);
        Task<Result> RevertPaymentChange(RevertPaymentChangeCommand command, CancellationToken cancellationToken = default);
        Task<Result> MarkInvoiceForSynchronization(SetInvoiceForSynchronizationCommand command, CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes only a cancellation token; no query object narrows which invoices are affected.
        /// </summary>
        Task<Result> ForceFullSyncForUnsynchronizedInvoices(CancellationToken cancellationToken = default);
        Task<int> GetUnsynchronizedInvoiceCount(CancellationToken cancellationToken = default);
        /// <summary>
        /// Takes the invoice by id and a SalesBookDto rather than a command, and accepts no
        /// cancellation token.
        /// </summary>
        Task<Result> UpdateSalesBookConnection(string invoiceId, SalesBookDto salesBook);
        Task<bool> UpdateInvoiceDocument(UpdateInvoiceDocumentCommand command, CancellationToken cancellationToken = default);
        Task<bool> UpdateInvoiceFiscalChoice(UpdateInvoiceFiscalChoiceCommand command, CancellationToken cancellationToken = default);
        Task<InvoiceMonriPosTerminalLogDto?> GetInvoicePosTerminalLog(GetMonriPosTerminalLogQuery request, CancellationToken cancellationToken = default);
    }
}
