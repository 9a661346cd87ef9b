/*
 * Declares remote register calls: fetching register info, streaming register entries and the
 * invoices behind an entry, and sending entries, whose results also stream back.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.RPC.Invoices.Commands;
using miteRen.Core.Application.Client.Features.RPC.RegisterEntries.Commands;
using miteRen.Core.Application.Client.Features.RPC.Register.Queries;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace miteRen.Core.Application.Client.Services
{
    public interface IRegisterRemoteService
    {
        Task<RegisterInfoDto> GetRegisterInfo(GetRegisterInfoQuery query, CancellationToken cancellationToken=default);
        IAsyncEnumerable<RegisterEntryDto> GetRegisterEntries(GetRegisterEntriesQuery query, CancellationToken cancellationToken = default);
        /// <summary>
        /// Sending returns an IAsyncEnumerable of entries, so its results are received by
        /// enumerating the returned stream with await foreach.
        /// </summary>
        IAsyncEnumerable<RegisterEntryDto> SetRegisterEntries(SetRegisterEntriesCommand command, CancellationToken cancellationToken = default);

        IAsyncEnumerable<RegisterInvoiceDto> GetRegisterEntryInvoices(GetRegisterEntryInvoicesRpcQuery query,CancellationToken cancellationToken=default);
    }
}
