/*
 * Bankart-specific terminal contract that extends IBasePosTerminalService with settings,
 * connection checks, payments, voids, cancel and test calls.
 */
using miteRen.Common.DTOs;
using miteRen.Device.Common.Model;

namespace miteRen.Core.Application.Client.Services.PosTerminal;

public interface IBankartPosTerminalService : IBasePosTerminalService
{
    PosTerminalVoidScope VoidScope { get; }
    Task<PosHardwarePosTerminalSettings?> GetSettings();
    Task<bool> PosTerminalConnected();
    Task ExecuteCancel(CancellationToken cancellationToken = default);
    Task ExecuteTest();

    /// <summary>
    /// Unlike ExecutePaymentRequest, test defaults to true here, and the POSTerminalResponse is
    /// returned directly instead of being handed to a callback.
    /// </summary>
    Task<POSTerminalResponse> ExecutePaymentRequestNoPOS(
        decimal paymentAmount, bool test = true, CancellationToken cancellationToken = default);

    Task ExecutePaymentRequest(string invoiceId,
        decimal paymentAmount, Action<POSTerminalResponseDto> transactionFinishedAction,
        bool test = false, CancellationToken cancellationToken = default);

    /// <summary>
    /// A void needs the original transaction sequence, and OnVoidCancelled is a separate callback
    /// from transactionFinishedAction.
    /// </summary>
    Task VoidTransaction(string invoiceId, decimal paymentAmount, string transSeq, bool isLastTransaction,
        Action<POSTerminalResponseDto> transactionFinishedAction, Action OnVoidCancelled, CancellationToken cancellationToken = default);

    Task ResetConnection();
}
