/*
 * Remote invoice calls. Most reads and all updates stream results as async sequences, while the
 * single-invoice read, loyalty points and validation return tasks. Each Set method takes a command
 * object. Some stream back full InvoiceDto items, and others stream narrow update DTOs for void,
 * register, fiscalization or print-copy changes.
 */
using miteRen.Common.DTOs;

using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Queries;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;

namespace miteRen.Core.Application.Client.Services
{
    public interface IInvoiceRemoteService
    {
        IAsyncEnumerable<InvoiceDto> GetInvoices(GetInvoicesQuery query, CancellationToken cancellationToken = default);
        IAsyncEnumerable<InvoiceDto> SetInvoices(SetInvoicesCommand command, CancellationToken cancellationToken = default);
        IAsyncEnumerable<InvoiceUpdateVoidDto> SetVoidInvoices(SetVoidInvoicesCommand command, CancellationToken cancellationToken = default);
        IAsyncEnumerable<InvoiceUpdateRegisterDto> SetRegisterInvoices(SetRegisterInvoicesCommand command, CancellationToken cancellationToken = default);
        IAsyncEnumerable<InvoiceUpdateFiscalizationDto> SetFiscalizationInvoices(SetFiscalizationInvoicesCommand command, CancellationToken cancellationToken = default);
        IAsyncEnumerable<InvoiceDto> SetPaymentInvoices(SetPaymentInvoicesCommand command, CancellationToken cancellationToken = default);
        IAsyncEnumerable<InvoiceUpdatePrintCopyDto> SetPrintCopyInvoices(SetPrintCopyInvoicesCommand command, CancellationToken cancellationToken = default);
        IAsyncEnumerable<InvoiceDto> SetTechnicalCorrection(SetTechnicalCorrectionCommand command, CancellationToken cancellationToken = default);
        /// <summary>
        /// GetItemCopyDocuments and GetConnectedDocuments both stream ItemCopyDocumentDto, while
        /// GetItemCopyDocumentItems streams InvoiceItemDto rows for its own query.
        /// </summary>
        IAsyncEnumerable<ItemCopyDocumentDto> GetItemCopyDocuments(GetItemCopyDocumentsQuery query, CancellationToken cancellationToken = default);
        IAsyncEnumerable<InvoiceItemDto> GetItemCopyDocumentItems(GetItemCopyDocumentItemsQuery query, CancellationToken cancellationToken = default);
        IAsyncEnumerable<ItemCopyDocumentDto> GetConnectedDocuments(GetConnectedDocumentsQuery query, CancellationToken cancellationToken = default);
        IAsyncEnumerable<InvoiceDto> SearchInvoices(SearchInvoicesQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// The result is nullable, so callers must handle a missing invoice.
        /// </summary>
        Task<InvoiceDto?> GetInvoice(GetInvoiceQuery query, CancellationToken cancellationToken = default);

        /// <summary>
        /// Loyalty points are optional at two levels: the Result may report failure, and the DTO
        /// inside it may still be null.
        /// </summary>
        Task<Result<LoyalityPointsDto?>> SetLoyalityPoints(SetLoyalityPointsCommand command, CancellationToken cancellationToken = default);
        IAsyncEnumerable<InvoiceInfoDto> GetInvoicesInfo(GetInvoicesInfoQuery query, CancellationToken cancellationToken = default);
        IAsyncEnumerable<InvoiceFiscalizationLookupDto> GetMissingFiscalizationInvoices(GetMissingFiscalizationInvoicesQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// ValidateInvoice returns a plain Result with no payload.
        /// </summary>
        Task<Result> ValidateInvoice(ValidateInvoiceQuery query, CancellationToken cancellationToken = default);
    }

}
