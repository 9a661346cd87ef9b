/*
 * SIX Payments terminal contract that is also IDisposable. The terminal is supplied once through
 * InitializeTerminal, and the other methods take no PosHardwareDto.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Device.Common.Model;

namespace miteRen.Core.Application.Client.Services.PosTerminal;

public interface ISIXPaymentsPosTerminalService : IBasePosTerminalService, IDisposable
{
    PosTerminalVoidScope VoidScope { get; }
    Task InitializeTerminal(PosHardwareDto PosTerminal);
    Task Reconnect();
    /// <summary>
    /// The connection check is synchronous here, unlike the Task-returning versions on the other
    /// terminal interfaces.
    /// </summary>
    bool PosTerminalConnected();
    Task CancelTransaction();
    Task ExecuteTest();
    Task<POSTerminalResponse> BeginTransactionNoPOS(decimal paymentAmount, bool test = true, CancellationToken cancellationToken = default);

    Task BeginTransaction(decimal paymentAmount,
        Action<POSTerminalResponseDto> transactionFinishedAction, bool test = false, CancellationToken cancellationToken = default, Action? transactionCancelledAction = null);

    Task VoidTransaction(decimal paymentAmount, string transSeq, bool isLastTransaction,
        Action<POSTerminalResponseDto> transactionFinishedAction, Action OnVoidCancelled, CancellationToken cancellationToken = default);

    /// <summary>
    /// This has no resetBalance flag, unlike the Lannezo and terminal-neutral ExecuteBalance
    /// signatures.
    /// </summary>
    Task ExecuteBalance(Func<string, Task> balanceFinishedAction, Func<string, Task> balanceFailedAction);
}
