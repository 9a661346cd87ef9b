/*
 * Lannezo terminal contract in which every method, including connection checks and resets, takes
 * as an argument the PosHardwareDto it acts on. The void scope is the only member without one.
 */
using miteRen.Common.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Device.Common.Model;

namespace miteRen.Core.Application.Client.Services.PosTerminal;

public interface ILannezoPosTerminalService : IBasePosTerminalService
{
    PosTerminalVoidScope VoidScope { get; }
    Task BeginTransaction(PosHardwareDto posTerminal,
        decimal paymentAmount, Action<POSTerminalResponseDto> transactionFinishedAction,
        bool test = false, CancellationToken cancellationToken = default);

    Task VoidTransaction(PosHardwareDto posTerminal, string invoiceId, decimal paymentAmount, string transSeq, bool isLastTransaction,
        Action<POSTerminalResponseDto> transactionFinishedAction, Action OnVoidCancelled, CancellationToken cancellationToken = default);

    Task ResetConnection(PosHardwareDto posTerminal);
    Task<bool> PosTerminalConnected(PosHardwareDto posTerminal);
    /// <summary>
    /// Both outcome callbacks receive a string and return Task, so an implementation can await
    /// them. One callback is for completion and one is for failure.
    /// </summary>
    Task ExecuteBalance(PosHardwareDto posTerminal, bool resetBalance, Func<string, Task> balanceFinishedAction, Func<string, Task> balanceFailedAction);
}
