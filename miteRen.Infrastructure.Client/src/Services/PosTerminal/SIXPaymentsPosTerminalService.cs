/*
 * Drives a SIX.TimApi payment terminal for debit sales, voids and balance reports.
 * InitializeTerminal builds the connection settings from a hardware record, subscribes the event
 * handlers and starts an asynchronous connect. ConnectCompleted then logs in, and LoginCompleted
 * reads the terminal's financial functions to decide whether voids run as reversals, as credits or
 * not at all. BeginTransaction, VoidTransaction and ExecuteBalance store the caller's callbacks in
 * fields and start an asynchronous request, so a new request replaces the callbacks of any pending
 * one. TransactionCompleted and BalanceCompleted later invoke those stored callbacks, while
 * progress is published through the Message, View and Cancelable subjects and the Status property.
 */
using GeneratedLocalization.miteRen.Infrastructure.Client;
using miteRen.Common.DTOs;
using miteRen.Common.Enumerations;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using MediatR;
using miteRen.Logger.Interfaces;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using SIX.TimApi;
using SIX.TimApi.Constants;
using System.Reactive.Subjects;
using System.Text.Json;
using ISubject = System.Reactive.Subjects.ISubject<bool>;
using TerminalStatus = miteRen.Device.Common.Enums.TerminalStatus;
using TransactionType = SIX.TimApi.Constants.TransactionType;
using BalanceFinished = System.Func<string, System.Threading.Tasks.Task>;
using BalanceFailed = System.Func<string, System.Threading.Tasks.Task>;

namespace miteRen.Infrastructure.Client.Services.PosTerminal;
public class SIXPaymentsPosTerminalService : ISIXPaymentsPosTerminalService
{
    /// <summary>
    /// Stays None until LoginCompleted runs, so SupportsVoid reports false before the terminal has
    /// logged in.
    /// </summary>
    private PosTerminalVoidScope _voidScope = PosTerminalVoidScope.None;
    /// <summary>
    /// Both capability flags start false and are set only by LoginCompleted; VoidTransaction reads
    /// them when choosing between reversal and credit.
    /// </summary>
    private bool _supportsReversal;
    private bool _supportsCredit;

    private ClientLocalizer Loc { get; set; }
    private IMediator Mediator { get; set; }
    private IPosPrintService PrintService { get; set; }
    private ILogger Logger { get; }
    private SIX.TimApi.Terminal? PosTerminal { get; set; }

    /// <summary>
    /// A plain Subject, so subscribers only receive messages sent after they subscribe.
    /// </summary>
    public System.Reactive.Subjects.ISubject<string> Message { get; set; }
    /// <summary>
    /// Created as a BehaviorSubject starting at false, so a new subscriber immediately gets the
    /// latest visibility state.
    /// </summary>
    public ISubject View { get; set; }
    public ISubject Cancelable { get; set; }
    public TerminalStatus Status { get; set; }
    private Dictionary<TransactionStatus, string> LocalizedTransactionStatus { get; set; }
    public string LastErrorMessage { get; set; }
    private string _lastMessage { get; set; }
    public string LastMessage
    {
        get
        {
            return _lastMessage;
        }
        set
        {
            // The value is pushed to Message before it is stored, so observers see every
            // assignment, including repeated or empty strings.
            Message.OnNext(value);
            _lastMessage = value;
        }
    }
    public bool SimulatePOS => false;

    public PosTerminalVoidScope VoidScope => _voidScope;

    public bool SupportsVoid => VoidScope != PosTerminalVoidScope.None;

    /// <summary>
    /// Completion callbacks for the request in progress; the cancel callbacks are cleared once a
    /// transaction completes or is cancelled, so each fires at most once.
    /// </summary>
    private Action<POSTerminalResponseDto> TransactionFinishedAction { get; set; }
    private Action TransactionCancelledAction { get; set; }
    private Func<string, Task> BalanceFinishedAction { get; set; }
    private Func<string, Task> BalanceFailedAction { get; set; }
    private Action VoidCancelledAction { get; set; }
    public SIXPaymentsPosTerminalService(ClientLocalizer loc, IMediator mediator, IPosPrintService printService, ILogger logger)
    {
        Loc = loc;
        Mediator = mediator;
        PrintService = printService;
        Logger = logger;
        Message = new Subject<string>();
        View = new BehaviorSubject<bool>(false);
        Cancelable = new BehaviorSubject<bool>(false);
    }

    public async Task InitializeTerminal(PosHardwareDto posTerminal)
    {

        // A second call is a no-op once a terminal exists, even if a different hardware record is
        // passed.
        if (this.PosTerminal != null) return;
        try
        {
            // Only TimException is caught below, so this ArgumentException, and any failure from
            // the print service or the JSON parsing, propagates to the caller.
            if (posTerminal.TypeId != POSTerminal.SIXPayments.ToString())
            {
                throw new ArgumentException("POS terminal type is invalid");
             }

            var printSettings = await PrintService.GetDefaultSettings("");

            // Takes the report selected in the default print settings; when none matches, the
            // receipt widths below fall back to 40 characters.
            var report = (await PrintService.GetReportModels()).Where(f => f.Id.Equals(printSettings.SelectedReport)).FirstOrDefault();
            TerminalSettings? terminalSettings = null;
           

            // A configured IP selects a TCP/IP connection; otherwise the terminal ID is taken from
            // the JSON settings and a USB connection is used.
            if (!String.IsNullOrEmpty(posTerminal.IP))
            {
                terminalSettings = new TerminalSettings
                {
                    ConnectionIPString = posTerminal.IP,
                    ConnectionMode = ConnectionMode.TcpIp,
                    Guides = new List<Guides>(1){Guides.GuideSEPA }
                };
            }
            else
            {
                var payload = JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(posTerminal.Settings);
                // If the settings carry no terminal ID, terminalSettings stays null and is passed
                // to the Terminal constructor as is.
                if (!string.IsNullOrEmpty(payload?.TerminalId))
                {
                    terminalSettings = new TerminalSettings
                    {
                        TerminalId = payload.TerminalId,
                        ConnectionMode = ConnectionMode.FlashUsb,
                        Guides = new List<Guides>(1){Guides.GuideSEPA }
                    };
                }
            }

            PosTerminal = new SIX.TimApi.Terminal(terminalSettings);

            // Cardholder and merchant receipts share the report's character width; only the
            // cardholder receipt carries the SuppressEcrInfo flag.
            PosTerminal.PrintOptions = new SIX.TimApi.PrintOptionList
            {
                Cardholder = new SIX.TimApi.PrintOption(SIX.TimApi.Constants.Recipient.Cardholder)
                {
                    PrintWidth = report?.CharWidth ?? 40,
                    PrintFlags = new List<PrintFlag>(1) { PrintFlag.SuppressEcrInfo }
                },
                Merchant = new SIX.TimApi.PrintOption(SIX.TimApi.Constants.Recipient.Merchant)
                {
                    PrintWidth = report?.CharWidth ?? 40
                }
            };

            // Handlers are attached before ConnectAsync so the connect, login and status events
            // raised by that call are not missed.
            PosTerminal.TerminalStatusChanged += TerminalStatusChanged;
            PosTerminal.TransactionCompleted += TransactionCompleted;
            PosTerminal.BalanceCompleted += BalanceCompleted;
            PosTerminal.ConnectCompleted += ConnectCompleted;
            PosTerminal.Disconnected += Disconnected;
            PosTerminal.LoginCompleted += LoginCompleted;
            PosTerminal.LogoutCompleted += LogoutCompleted;

            Status = TerminalStatus.Working;
            LastErrorMessage = string.Empty;
            LastMessage = string.Empty;

            // Starts the connect without waiting; ConnectCompleted continues the sequence by
            // logging in.
            PosTerminal.ConnectAsync();
        }
        catch (TimException)
        {
        }
    }

    /// <summary>
    /// Only starts a connect and returns at once, so callers that await this do not wait for
    /// ConnectCompleted or the login.
    /// </summary>
    public Task Reconnect()
    {
        if (PosTerminal is null) return Task.CompletedTask;

        try
        {
            PosTerminal.ConnectAsync();
        }
        catch
        {
        }

        return Task.CompletedTask;
    }

    public bool PosTerminalConnected()
    {
        if (PosTerminal == null) return false;

        // Counts as connected both before and after login, so true does not guarantee that the
        // capability flags have been read.
        return PosTerminal.TerminalStatus.ConnectionStatus == ConnectionStatus.LoggedIn ||
               PosTerminal.TerminalStatus.ConnectionStatus == ConnectionStatus.ConnectedToTerminal;
    }

    public void Dispose()
    {
        if (PosTerminal is not null)
        {
            // Logout and Disconnect are skipped when the terminal is already disconnected; the
            // terminal object is disposed in either case.
            if (PosTerminal.TerminalStatus.ConnectionStatus != ConnectionStatus.Disconnected)
            {
                PosTerminal.Logout();
                PosTerminal.Disconnect();
            }

            PosTerminal.Dispose();
        }
    }

    public Task CancelTransaction()
    {
        // Errors from Cancel are swallowed so that the state reset and cancel callbacks below
        // still run.
        try
        {
            PosTerminal?.Cancel();
        }
        catch
        {
        }

        Status = TerminalStatus.Cancel;
        Cancelable.OnNext(false);
        View.OnNext(false);

        // Both cancel callbacks are invoked because this method cannot tell whether a sale or a
        // void is pending, then both are cleared.
        TransactionCancelledAction?.Invoke();
        VoidCancelledAction?.Invoke();
        TransactionCancelledAction = null;
        VoidCancelledAction = null;

        return Task.CompletedTask;
    }

    public Task ExecuteTest()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Completes with a null response; no terminal is contacted.
    /// </summary>
    public Task<POSTerminalResponse> BeginTransactionNoPOS(decimal paymentAmount, bool test = true, CancellationToken cancellationToken = default)
    {
        return Task.FromResult<POSTerminalResponse>(null);
    }

    public async Task BeginTransaction(decimal paymentAmount,
        Action<POSTerminalResponseDto> transactionFinishedAction, bool test = false,
        CancellationToken cancellationToken = default, Action transactionCancelledAction = null)
    {
        // Thrown outside the try block, so it reaches the caller instead of being swallowed.
        if (PosTerminal == null) throw new ArgumentNullException("POS terminal is not initialized!");

        try
        {
            if (PosTerminal.TerminalStatus.ConnectionStatus == ConnectionStatus.Disconnected)
            {
                await Reconnect();
            }

            // Stored for TransactionCompleted, which invokes it when the terminal reports the
            // result of the debit started below.
            TransactionFinishedAction = transactionFinishedAction;
            TransactionCancelledAction = transactionCancelledAction;

            View.OnNext(true);
            LastMessage = Loc.GetPosHardwarePosTerminalSending();

            Status = TerminalStatus.Working;

            Cancelable.OnNext(true);

            // Always requests a debit in EUR; the outcome arrives later through
            // TransactionCompleted, not through this task.
            PosTerminal.TransactionAsync(TransactionType.Debit, new Amount(paymentAmount, Currency.EUR.code));
        }
        catch
        {
        }
    }

    public async Task VoidTransaction(decimal paymentAmount, string transSeq, bool isLastTransaction,
        Action<POSTerminalResponseDto> transactionFinishedAction, Action OnVoidCancelled,
        CancellationToken cancellationToken = default)
    {
        if (PosTerminal == null) throw new ArgumentNullException("POS terminal is not initialized!");

        try
        {
            if (PosTerminal.TerminalStatus.ConnectionStatus == ConnectionStatus.Disconnected)
            {
                await Reconnect();
            }

            TransactionFinishedAction = transactionFinishedAction;
            VoidCancelledAction = OnVoidCancelled;

            View.OnNext(true);
            LastMessage = Loc.GetPosHardwarePosTerminalSending();

            Status = TerminalStatus.Working;
            Cancelable.OnNext(true);

            // Example: isLastTransaction true with reversal unsupported but credit supported
            // resolves to Refund, so a credit is sent; with reversal supported it resolves to
            // Reversal.
            var operation = ResolveVoidOperation(isLastTransaction, _supportsReversal, _supportsCredit);
            TransactionType fallbackTransactionType = operation == SIXPaymentsVoidOperation.Refund
                ? TransactionType.Credit
                : TransactionType.Reversal;
            // A refund is sent as a positive amount and a reversal as a negative one, whatever
            // sign the caller passed.
            var voidAmount = ResolveVoidAmount(operation, paymentAmount);
            var request = new TransactionRequest
            {
                Amount = new Amount(voidAmount, Currency.EUR.code)
            };

            // A reversal must reference the transaction sequence of the sale being reversed; a
            // blank sequence throws here and is reported through the catch below.
            if (operation == SIXPaymentsVoidOperation.Reversal)
            {
                if (string.IsNullOrWhiteSpace(transSeq))
                    throw new InvalidOperationException("The original Worldline transaction sequence is missing.");

                request.TransactionData = new TransactionData
                {
                    TransSeq = transSeq
                };
            }

            PosTerminal.TransactionAsync(fallbackTransactionType, request);
        }
        catch (Exception ex)
        {
            LastErrorMessage = ex.Message;
            Logger.AddToLog("Worldline", $"Unable to initialize void transaction: {ex}", LogType.Error);
            // Failures here are reported through the same finished callback as terminal results,
            // with Success false; Request carries the sequence for a last-transaction void and the
            // amount otherwise.
            transactionFinishedAction.Invoke(new POSTerminalResponseDto
            {
                POSTerminal = POSTerminal.SIXPayments,
                Request = isLastTransaction ? transSeq : paymentAmount,
                Response = ex,
                Success = false
            });

            Status = TerminalStatus.None;
            View.OnNext(false);
        }
    }

    /// <summary>
    /// The two ways a void can be executed; VoidTransaction maps Refund to a credit and Reversal to
    /// a reversal transaction.
    /// </summary>
    internal enum SIXPaymentsVoidOperation
    {
        Reversal,
        Refund
    }

    /// <summary>
    /// Prefers a reversal, but only for the last transaction; any other case needs credit support.
    /// Example: isLastTransaction false with credit supported gives Refund; with credit unsupported
    /// it throws.
    /// </summary>
    internal static SIXPaymentsVoidOperation ResolveVoidOperation(
        bool isLastTransaction,
        bool supportsReversal,
        bool supportsCredit)
    {
        if (isLastTransaction && supportsReversal)
            return SIXPaymentsVoidOperation.Reversal;

        if (supportsCredit)
            return SIXPaymentsVoidOperation.Refund;

        throw new InvalidOperationException(isLastTransaction ? "The Worldline terminal supports neither reversal nor refund transactions." : "The Worldline terminal does not support refund transactions.");
    }

    /// <summary>
    /// Example: 12.50 or -12.50 becomes 12.50 for a refund and -12.50 for a reversal.
    /// </summary>
    internal static decimal ResolveVoidAmount(SIXPaymentsVoidOperation operation, decimal paymentAmount)
    {
        var absoluteAmount = Math.Abs(paymentAmount);

        return operation == SIXPaymentsVoidOperation.Refund
            ? absoluteAmount
            : -absoluteAmount;
    }

    /// <summary>
    /// Example: functions listed with neither reversal nor credit gives None; reversal only gives
    /// LastInvoiceOnly; credit support gives AnyInvoice. With no functions listed and nothing
    /// supported, the result is LastInvoiceOnly.
    /// </summary>
    internal static PosTerminalVoidScope ResolveVoidScope(bool financialFunctionsAvailable, bool supportsReversal, bool supportsCredit)
    {
        if (financialFunctionsAvailable && !supportsReversal && !supportsCredit)
            return PosTerminalVoidScope.None;

        if (!supportsCredit)
            return PosTerminalVoidScope.LastInvoiceOnly;

        return PosTerminalVoidScope.AnyInvoice;
    }

    /// <summary>
    /// Starts a balance request whose result arrives through BalanceCompleted; only failures to
    /// start it are reported here.
    /// </summary>
    public async Task ExecuteBalance(BalanceFinished balanceFinishedAction, BalanceFailed balanceFailedAction)
       {
          try
          {
             // Cleared first so a message from an earlier error is not reported with this request.
             LastErrorMessage = string.Empty;

             if (PosTerminal == null) throw new InvalidOperationException("POS terminal is not initialized!");

             this.BalanceFinishedAction = balanceFinishedAction;
             this.BalanceFailedAction = balanceFailedAction;

             PosTerminal.BalanceAsync();

          }
          catch (Exception ex)
          {
             LastErrorMessage = ex.Message;
             LastMessage = Loc.GetPosHardwarePosTerminalError(LastErrorMessage);
             Logger.AddToLog("Worldline", $"Unable to initialize balance: {ex}", LogType.Error);

             // A missing terminal or a failed start reaches the failure callback here, so the
             // caller learns the outcome either way.
             await balanceFailedAction.Invoke(LastErrorMessage);

          }

       }

       private void LogoutCompleted(object sender, Terminal.LogoutCompletedEventArgs logoutEventArgs)
    {
    }

    /// <summary>
    /// Raised after the Login call in ConnectCompleted; sets the capability flags that
    /// VoidTransaction and SupportsVoid depend on.
    /// </summary>
    private void LoginCompleted(object sender, Terminal.LoginCompletedEventArgs loginEventArgs)
    {
        try
        {
            var financialFunctions = PosTerminal?.Features?.Sixml?.FinancialFunctions;
            var financialFunctionsAvailable = financialFunctions?.Count > 0;
            // When the terminal lists no financial functions, reversal is assumed to be supported.
            // Example: a list holding only UnreferencedCredit gives reversal false, credit true
            // and scope AnyInvoice.
            _supportsReversal = !financialFunctionsAvailable || financialFunctions?.Contains(FinancialTransactions.Reversal) == true;
            _supportsCredit = financialFunctions?.Contains(FinancialTransactions.UnreferencedCredit) == true;
            var supportsEp2ReferencedTransaction = PosTerminal?.Features?.Sixml?.Ep2ReferencedTransaction == true;
            _voidScope = ResolveVoidScope(financialFunctionsAvailable, _supportsReversal, _supportsCredit);

            Logger.AddToLog("Worldline", $"Terminal capabilities: VoidScope={_voidScope}, Reversal={_supportsReversal}, CreditRefund={_supportsCredit}, Ep2ReferencedTransaction={supportsEp2ReferencedTransaction}, FinancialFunctions={string.Join(",", financialFunctions ?? new List<FinancialTransactions>())}", LogType.Info);
        }
        catch (Exception ex)
        {
            // If the capabilities cannot be read, voids are limited to reversing the last invoice.
            _supportsReversal = true;
            _supportsCredit = false;
            _voidScope = PosTerminalVoidScope.LastInvoiceOnly;

            Logger.AddToLog("Worldline", $"Unable to read terminal capabilities: {ex}", LogType.Error);
        }
    }

    private void Disconnected(object sender, TimException exception)
    {
    }

    /// <summary>
    /// Logs in only when the terminal reports ConnectedToTerminal; for other states no login is
    /// attempted.
    /// </summary>
    private void ConnectCompleted(object sender, TimException exception)
    {
        try
        {
            var terminal = sender as SIX.TimApi.Terminal;

            if (terminal is not null)
            {
                var terminalStatus = terminal.TerminalStatus;

                if (terminalStatus is not null && terminalStatus.ConnectionStatus == ConnectionStatus.ConnectedToTerminal)
                {
                    PosTerminal?.Login();
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// An async void event handler, so every exception is caught and logged here because none could
    /// be awaited by the event source.
    /// </summary>
    private async void BalanceCompleted(object sender, Terminal.BalanceCompletedEventArgs balanceCompletedEventArgs)
    {
       try
       {
          var receipt = balanceCompletedEventArgs.BalanceResponse?.PrintData?.Receipts?.FirstOrDefault();

          // Success needs no error, no TIM error, no cancellation and at least one receipt; only
          // the first receipt's text is passed on.
          if (balanceCompletedEventArgs.Error == null && balanceCompletedEventArgs.TimError == null && !balanceCompletedEventArgs.Cancelled && receipt is not null)
          {
             await BalanceFinishedAction.Invoke(receipt.Value);
          }
          else
          {
             var errorMessage = balanceCompletedEventArgs.TimError?.Message ?? balanceCompletedEventArgs.Error?.Message;

             // Picks the TIM error message, then the general error message, then a cancel text if
             // the request was cancelled, else an unknown-error text.
             LastErrorMessage = !string.IsNullOrWhiteSpace(errorMessage) ? errorMessage :
             balanceCompletedEventArgs.Cancelled ? Loc.GetPosHardwarePosTerminalCancel() :
             Loc.GetPosHardwarePosTerminalUnknown();

             LastMessage = Loc.GetPosHardwarePosTerminalError(LastErrorMessage);
             Logger.AddToLog("Worldline", $"Balance failed: {LastErrorMessage}", LogType.Error);

             await BalanceFailedAction.Invoke(LastErrorMessage);
          }

       }
       catch (Exception ex)
       {
          Logger.AddToLog("Worldline", $"Unable to handle balance result: {ex}", LogType.Error);
       }



    }

    private void TransactionCompleted(object sender, Terminal.TransactionCompletedEventArgs transactionCompletedEventArgs)
    {
        // Cleared before anything else so a later CancelTransaction call does not fire cancel
        // callbacks for a transaction that has already finished.
        TransactionCancelledAction = null;
        VoidCancelledAction = null;

        try
        {
            var transactionResponse = transactionCompletedEventArgs.TransactionResponse;

            // No response means failure; Response carries the event's error, which may be null.
            if (transactionResponse is null)
            {
                LastErrorMessage = transactionCompletedEventArgs.Error?.ToString() ?? "Worldline returned no transaction response.";
                Logger.AddToLog("Worldline", $"Transaction failed: {LastErrorMessage}", LogType.Error);
                TransactionFinishedAction.Invoke(new POSTerminalResponseDto
                {
                    POSTerminal = POSTerminal.SIXPayments,
                    Request = string.Empty,
                    Response = transactionCompletedEventArgs.Error,
                    Success = false
                });
                Status = TerminalStatus.None;
                View.OnNext(false);
                return;
            }

            // Voids are judged by the absence of an error and the presence of transaction
            // information; debits below are judged by their authorization code instead.
            if (transactionResponse.TransactionType == TransactionType.Reversal || transactionResponse.TransactionType == TransactionType.Credit)
            {

                if (transactionCompletedEventArgs.Error is not null || transactionResponse.TransactionInformation is null)
                {
                    LastErrorMessage = transactionCompletedEventArgs.Error?.ToString() ?? $"Worldline rejected the {transactionResponse.TransactionType} transaction.";
                    Logger.AddToLog("Worldline", $"{transactionResponse.TransactionType} failed: {LastErrorMessage}", LogType.Error);
                    TransactionFinishedAction.Invoke(new POSTerminalResponseDto
                    {
                        POSTerminal = POSTerminal.SIXPayments,
                        Request = string.Empty,
                        Response = transactionCompletedEventArgs.Error,
                        Success = false
                    });
                }
                else
                {
                    TransactionFinishedAction.Invoke(new POSTerminalResponseDto
                    {
                        POSTerminal = POSTerminal.SIXPayments,
                        Request = transactionResponse.Amount?.ToString(),
                        Response = transactionResponse,
                        Success = true
                    });
                }

                View.OnNext(false);
            }
            else if (string.IsNullOrEmpty(transactionResponse.TransactionInformation?.AuthCode))
            {
                TransactionFinishedAction.Invoke(new POSTerminalResponseDto
                {
                    POSTerminal = POSTerminal.SIXPayments,
                    Request = string.Empty,
                    Response = transactionCompletedEventArgs.Error,
                    Success = false
                });
                View.OnNext(false);
            }
            else
            {

                TransactionFinishedAction.Invoke(new POSTerminalResponseDto
                {
                    POSTerminal = POSTerminal.SIXPayments,
                    Request = transactionResponse.Amount.ToString(),
                    Response = transactionResponse,
                    Success = true
                });
                View.OnNext(false);
            }

            // Runs after each branch except the missing-response case, which returns early; it
            // resets Status to None and hides the view.
            Cancelable.OnNext(true);
            Status = TerminalStatus.None;
            View.OnNext(false);

        }
        catch
        {
        }
    }

    private void TerminalStatusChanged(object sender, SIX.TimApi.TerminalStatus status)
    {

        try
        {
            // A cancelled transaction can no longer be cancelled, so the cancel option is
            // withdrawn.
            if(status.TransactionStatus == TransactionStatus.TransactionCancelled)
            {
                Cancelable.OnNext(false); 
            }
            
            if (LocalizedTransactionStatus != null)
            {
                LocalizedTransactionStatus.TryGetValue(status.TransactionStatus, out var description);
                // Falls back to the enum name when the status has no localized text.
                LastMessage = description ?? status.TransactionStatus.ToString();
            }

        }
        catch
        {
        }
    }
}
