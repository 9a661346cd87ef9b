/*
 * Terminal-neutral payment contract with the same payment, void, balance, test and status members
 * as the vendor interfaces. Here the selected terminal sits in PosTerminal and its kind in
 * PosTerminalType instead of being passed on each call. Callers follow progress through the
 * Message, View and Cancelable subjects and the status and message properties.
 */
using System.Reactive.Subjects;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;

namespace miteRen.Core.Application.Client.Services.PosTerminal;

public interface IPosTerminalService
{
    PosHardwareDto PosTerminal { get; }
    Task SetPOSTerminal();
    Task Reconnect();
    Task<bool> PosTerminalConnected();
    string GetLastMessage(PosHardwareDto posTerminal);
    Task<PosHardwarePosTerminalSettings?> GetSettings();
    Task CancelTransaction();
    Task ExecuteTest();
    Task<POSTerminalResponse> BeginTransactionNoPOS(decimal paymentAmount, bool test = true, CancellationToken cancellationToken = default);

    /// <summary>
    /// transactionCancelledAction is optional and comes after the cancellation token, so a caller
    /// that supplies it must also pass a token or use a named argument.
    /// </summary>
    Task BeginTransaction(string invoiceId,
        decimal paymentAmount, Action<POSTerminalResponseDto> transactionFinishedAction,
        bool test = false, CancellationToken cancellationToken = default, Action? transactionCancelledAction = null);

    /// <summary>
    /// This takes an InvoicePaymentDto where the vendor interfaces take an amount and a transaction
    /// sequence.
    /// </summary>
    Task VoidTransaction(string invoiceId,
        InvoicePaymentDto payment, bool isLastTransaction, Action<POSTerminalResponseDto> transactionFinishedAction, Action OnVoidCancelled, CancellationToken cancellationToken = default);

    Task ExecuteBalance(bool resetBalance, Func<string, Task> balanceFinishedAction, Func<string, Task> balanceFailedAction);
    Task<bool> HasPosTerminal();
    TerminalStatus Status { get; }
    ISubject<string> Message { get; }
    ISubject<bool> View { get; }
    ISubject<bool> Cancelable { get; }
    POSTerminal PosTerminalType { get; }
    string LastMessage { get; set; }
    string LastErrorMessage { get; }
    bool SimulatePOS { get; }
    bool SupportsVoid { get; }
    PosTerminalVoidScope VoidScope { get; }
}
