/*
 * Contract for driving a POS terminal. It can initialize the terminal, check or reset the
 * connection, begin or cancel a transaction, and void a transaction within the limits set by
 * VoidScope.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;

namespace miteRen.Core.Application.Client.Services.PosTerminal;

public interface IMonriPosTerminalService : IBasePosTerminalService
{
    PosTerminalVoidScope VoidScope { get; }
    Task InitializeTerminal(PosHardwareDto posTerminal);
    Task<bool> PosTerminalConnected();
    Task ResetConnection();
    /// <summary>
    /// The returned Task carries no value, so the terminal's response reaches the caller through
    /// transactionFinishedAction.
    /// </summary>
    Task BeginTransaction(PosHardwareDto posTerminal, decimal amount, Action<POSTerminalResponseDto> transactionFinishedAction, bool test = false, CancellationToken cancellationToken = default);
    Task CancelTransaction();
    /// <summary>
    /// A void is identified by the invoice id and the transaction sequence. A cancelled void is
    /// reported through OnVoidCancelled, not through the finished callback.
    /// </summary>
    Task VoidTransaction(PosHardwareDto posTerminal, string invoiceId, string transSeq, Action<POSTerminalResponseDto> transactionFinishedAction, Action OnVoidCancelled, CancellationToken cancellationToken = default);
}
