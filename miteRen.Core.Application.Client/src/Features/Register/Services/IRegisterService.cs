/*
 * Declares the register contract: queries return register invoices, report data, balance, entries,
 * entry invoices and expense types, while commands insert an expense, book entries, trigger
 * synchronization and build report documents. Each member is asynchronous and takes a cancellation
 * token that callers may omit.
 */
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Register;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Features.Register.Commands;
using miteRen.Core.Application.Client.Features.Register.Queries;
using DevExpress.XtraReports.UI;

namespace miteRen.Core.Application.Client.Features.Register.Services
{
    public interface IRegisterService
    {
        /// <summary>
        /// GetRegisterInvoiceData takes a cash-flow query, yet returns the same invoice DTO list
        /// type as GetRegisterEntryInvoices.
        /// </summary>
        public Task<List<RegisterInvoiceDto>> GetRegisterInvoiceData(GetRegisterCashFlowDataQuery query, CancellationToken cancellationToken = default);

        Task <RegisterReportDataListDto> GetRegisterReportData(GetRegisterReportDataQuery query, CancellationToken cancellationToken = default);
        public Task<RegisterBalanceDto> GetRegisterBalance(GetRegisterBalanceQuery query, CancellationToken cancellationToken = default);
        public Task<List<RegisterEntryDto>> GetRegisterEntries(GetRegisterEntriesListQuery query, CancellationToken cancellationToken = default);
        public Task<List<RegisterInvoiceDto>> GetRegisterEntryInvoices(GetRegisterEntryInvoicesQuery query, CancellationToken cancellationToken = default);
        public Task<List<RegisterExpenseTypeDto>> GetRegisterExpenseTypes(GetRegisterExpenseTypesQuery query, CancellationToken cancellationToken = default);
        public Task<bool> InsertExpense(InsertRegisterEntryExpenseCommand command, CancellationToken cancellationToken = default);
        /// <summary>
        /// The two BookRegisterEntry overloads are chosen by argument type. A list of invoices
        /// yields a success flag with a list of strings, and a list of gift card sales yields a
        /// flag with one string. The tuple items are unnamed, so callers read them as Item1 and
        /// Item2.
        /// </summary>
        public Task<(bool, List<string>)> BookRegisterEntry(List<RegisterInvoiceDto> Invoices, CancellationToken cancellationToken = default);
        public Task<(bool, string)> BookRegisterEntry(List<GiftCardSaleDto> GiftCards, CancellationToken cancellationToken = default);

        public Task<bool> TriggerSynchronization(SynchronizationRegisterTriggerCommand command, CancellationToken cancellationToken = default);
        /// <summary>
        /// Both report methods return a DevExpress XtraReport object rather than bytes, so the
        /// caller decides how to render or export it.
        /// </summary>
        Task<XtraReport> GetCashierReportPDF(GetCashierReportPDFQuery query, CancellationToken cancellationToken = default);

        Task<XtraReport> GetEntryReportPDF(GetEntryReportPDFQuery query, CancellationToken cancellationToken = default);
    }
}
