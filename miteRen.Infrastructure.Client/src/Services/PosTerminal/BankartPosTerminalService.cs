/*
 * Runs card payments and voids on a Bankart terminal. ExecutePaymentRequest and VoidTransaction
 * build a request and pass it to ProcessTransaction. ProcessTransaction initializes the terminal,
 * sends the request up to twice, then polls and acknowledges framed replies until an answer, an
 * error or a two-minute limit ends it, and reports the outcome through the caller's callback.
 * Progress reaches observers through the View, Cancelable and Message subjects. Each transaction's
 * InvoicePosTerminalLogDto collects timestamped lines that are saved through MediatR, both on
 * success and in timed batches of messages. ExecutePaymentRequestNoPOS plays the same exchange
 * from canned replies without a terminal, and the connection probes cache their result in
 * TerminalConnected.
 */
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using miteRen.Core.Application.Client.Features.Invoice.Commands;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Features.PosHardware.Queries;
using miteRen.Core.Application.Client.Services;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Utils;
using System.Reactive;
using System.Reactive.Concurrency;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Interfaces;
using miteRen.Device.Common.Model;
using miteRen.Device.Common.Utilities;
using miteRen.Logger.Interfaces;
using TransactionType = miteRen.Device.Common.Enums.TransactionType;

namespace miteRen.Infrastructure.Client.Services.PosTerminal;

public class BankartPosTerminalService : IBankartPosTerminalService
{
    /// <summary>
    /// Keeps the batch-saving pipeline subscribed for the lifetime of the service; nothing in this
    /// class disposes it.
    /// </summary>
    private readonly IDisposable _subscription;

    /// <summary>
    /// Stores the dependencies and starts the pipeline that turns Message values into saved log
    /// lines. posTerminalResponseDelay becomes the pause between terminal reads in
    /// ProcessTransaction.
    /// </summary>
    public BankartPosTerminalService(IPosTerminal posTerminal, ClientLocalizer loc, ILogger loggerService,
        IMediator mediator, int posTerminalResponseDelay, IPosHardwareCacheService posHardwareCacheService)
    {
        PosTerminal = posTerminal;
        Loc = loc;
        LoggerService = loggerService;
        Mediator = mediator;
        // Clamps the read pause to at least MinRetryMilliseconds. For example, a configured 0 or
        // -5 becomes 100, while 250 stays 250.
        PosTerminalResponseDelay = Math.Max(posTerminalResponseDelay, MinRetryMilliseconds);
        PosHardwareCacheService = posHardwareCacheService;

        // Buffer emits when 2 seconds pass or 50 messages collect, whichever comes first. The
        // Where drops the empty batches that quiet windows produce. Concat starts each save only
        // after the previous one finishes, so batch saves run one at a time in arrival order.
        _subscription = Message
            .Buffer(TimeSpan.FromSeconds(BatchFlushSeconds), BatchSize)
            .Where(batch => batch.Count > 0)
            .ObserveOn(TaskPoolScheduler.Default)
            // A save that throws ends only its own batch; the log keeps the batch for the next save.
            // The log read here is saved but not replaced by the saved copy: that copy comes back
            // without its Responses, and a new transaction may have put its own log in place meanwhile.
            .Select(batch => Observable.FromAsync(async () =>
            {
                // Reads Log once, so the batch goes to the log that is current when the save
                // starts. Before any transaction has set a log, the batch is dropped.
                var log = Log;
                if (log != null)
                {
                    // Every batched line gets the "Terminal" prefix, including values that the
                    // LastMessage setter already wrote under SenderName.
                    foreach (var item in batch) log.Responses.Add($"Terminal {DateTime.Now:HH:mm:ss.fff}: {item}");

                    await SaveLog(log);
                }
            }).Catch(Observable.Empty<System.Reactive.Unit>()))
            .Concat()
            .Subscribe();
    }

    private IPosTerminal PosTerminal { get; set; }

    private ILogger LoggerService { get; set; }

    private ClientLocalizer Loc { get; set; }

    private IMediator Mediator { get; set; }
    /// <summary>
    /// Backing field of IsCancelable. Writing it directly skips the Cancelable notification.
    /// </summary>
    public bool _cancelable = false;
    /// <summary>
    /// Supplies the cached terminal records that GetSettings, InitializeTerminal and
    /// ResetConnection each filter by the Bankart type id.
    /// </summary>
    private IPosHardwareCacheService PosHardwareCacheService { get; }

    private const string LogTag = "Bankart";
    private const string PosLabel = "POS";
    private const string TerminalLabel = "Terminal";
    /// <summary>
    /// The flush time and the batch size bound how long a Message value can wait before it is
    /// written into the log.
    /// </summary>
    private const double BatchFlushSeconds = 2;
    private const int BatchSize = 50;
    /// <summary>
    /// DelayRequestInterval is the first index of the send loops and MaxRequestRetries is their
    /// bound, so counting from 1 while below 3 gives at most two attempts.
    /// </summary>
    private const int DelayRequestInterval = 1;
    private const int MaxRequestRetries = 3;
    /// <summary>
    /// Floor for PosTerminalResponseDelay, enforced in the constructor.
    /// </summary>
    private const int MinRetryMilliseconds = 100;
    /// <summary>
    /// Limits polling. ProcessTransaction starts this clock after the request is acknowledged; the
    /// simulation starts it when polling begins.
    /// </summary>
    private const int TransactionTimeoutMinutes = 2;


    /// <summary>
    /// Prefix that the LastMessage setter writes before each log line. ProcessTransaction switches
    /// it between PosLabel and TerminalLabel before setting LastMessage, and it keeps its last
    /// value between transactions.
    /// </summary>
    private string SenderName { get; set; } = PosLabel;

    /// <summary>
    /// Last state set by a transaction: Working while waiting, then Success, Error, Cancel or
    /// Timeout at the end. Both the real and the simulated flows set it.
    /// </summary>
    public miteRen.Device.Common.Enums.TerminalStatus Status { get; set; }
    /// <summary>
    /// Created per transaction by ExecutePaymentRequest or VoidTransaction and linked to the
    /// caller's token, so ExecuteCancel can stop the running transaction without the caller.
    /// </summary>
    private CancellationTokenSource? CancellationTokenSource { get; set; }
    /// <summary>
    /// Copy of that source's token, taken at the start of ProcessTransaction and passed to
    /// InitializeTerminal.
    /// </summary>
    private CancellationToken CancellationToken { get; set; }
    /// <summary>
    /// When true, ExecuteTest skips its payment. Nothing in this class sets it.
    /// </summary>
    public bool SimulatePOS { get; private set; } = false;

    /// <summary>
    /// Bankart supports voiding only a whole transaction.
    /// </summary>
    internal static PosTerminalVoidScope SupportedVoidScope => PosTerminalVoidScope.AnyInvoice;

    public PosTerminalVoidScope VoidScope => SupportedVoidScope;
    /// <summary>
    /// True for every scope except None, so with AnyInvoice it is true.
    /// </summary>
    public bool SupportsVoid => VoidScope != PosTerminalVoidScope.None;

    /// <summary>
    /// Null until ResetConnection gets an answer. PosTerminalConnected treats null as unknown and
    /// probes again.
    /// </summary>
    public bool? TerminalConnected { get; private set; }

    /// <summary>
    /// Holds the latest failure text. InitializeTerminal clears it, and the simulation clears it on
    /// Invalid replies; each failure overwrites it.
    /// </summary>
    public string LastErrorMessage { get; set; } = string.Empty;

    /// <summary>
    /// Every LastMessage value is pushed here, and the constructor's pipeline batches those values
    /// into the current log.
    /// </summary>
    public ISubject<string> Message { get; set; } = new Subject<string>();

    private string _lastMessage = string.Empty;

    public string LastMessage
    {
        get => _lastMessage;
        // Publishing before storing means a subscriber that reads LastMessage during OnNext still
        // sees the previous value. The log line uses the current SenderName, so callers set
        // SenderName first. Without a transaction log, the value is only published and stored.
        set
        {
            Message.OnNext(value);
            _lastMessage = value;
            if (Log is not null)
            {
                Log.Responses.Add($"{SenderName} {DateTime.Now:HH:mm:ss.fff}: {_lastMessage}");
                _logSubject.OnNext(Log);
            }
        }
    }

    /// <summary>
    /// BehaviorSubject starting at false, so a late subscriber immediately gets the current
    /// show/hide state. Transactions push true while they run and false on each ending they handle.
    /// </summary>
    public ISubject<bool> View { get; set; } = new BehaviorSubject<bool>(false);

    /// <summary>
    /// Also starts at false. IsCancelable writes through it, but ProcessTransaction also pushes to
    /// it directly during initialization without changing _cancelable.
    /// </summary>
    public ISubject<bool> Cancelable { get; set; } = new BehaviorSubject<bool>(false);

    /// <summary>
    /// ExecuteCancel reads this to choose between sending the terminal's cancel request and
    /// cancelling the token. The receive loop sets it true only while the latest hold message
    /// contains '/'.
    /// </summary>
    public bool IsCancelable
    {
        get => _cancelable;
        set
        {
            Cancelable.OnNext(value);
            _cancelable = value;
        }
    }

    /// <summary>
    /// Log of the latest transaction. ProcessTransaction replaces it at start and leaves it in
    /// place afterwards, so messages batched after the end still land in it.
    /// </summary>
    private InvoicePosTerminalLogDto? Log { get; set; }

    /// <summary>
    /// True only between a successful InitializeTerminal and the next CloseTerminal that completes;
    /// CloseTerminal does nothing while it is false.
    /// </summary>
    public bool TerminalInitialized { get; private set; } = false;

    /// <summary>
    /// The constructor always replaces this default with the clamped value.
    /// </summary>
    private int PosTerminalResponseDelay { get; init; } = 100;
    /// <summary>
    /// Receives the current log after each change. The LastMessage setter and most branches of
    /// ProcessTransaction push to it.
    /// </summary>
    private readonly Subject<InvoicePosTerminalLogDto?> _logSubject = new();

    public async Task<PosHardwarePosTerminalSettings?> GetSettings()
    {
        // Takes the first cached terminal whose TypeId equals the enum name Bankart and
        // deserializes its Settings JSON, or returns null when there is none. A null Settings
        // string makes JsonSerializer throw ArgumentNullException, which reaches the caller.
        var posSettings = (await PosHardwareCacheService.GetPosTerminals()).Where(f => f.TypeId == POSTerminal.Bankart.ToString()).FirstOrDefault();

        if (posSettings != null) return JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(posSettings.Settings);
        return null;
    }

    /// <summary>
    /// Connects to the cached Bankart terminal and reports success as a bool, leaving the reason
    /// for a failure in LastErrorMessage. ProcessTransaction stores the result in
    /// TerminalInitialized.
    /// </summary>
    private async Task<bool> InitializeTerminal(CancellationToken cancellationToken = default)
    {
        // With a token that is already cancelled, this await throws before the try. The
        // cancellation therefore reaches the caller instead of becoming a false result.
        await Task.Delay(0, cancellationToken);

        try
        {
            var posTerminal = (await PosHardwareCacheService.GetPosTerminals()).Where(f => f.TypeId == POSTerminal.Bankart.ToString()).FirstOrDefault();

            if (posTerminal != null)
            {
                Status = miteRen.Device.Common.Enums.TerminalStatus.Working;
                LastErrorMessage = "";
                LastMessage = Loc.GetPosHardwarePosTerminalEstablishingConnection();

                // A missing port is passed as 0. InitTerminal reports failure through its returned
                // text: null or empty means success, and anything else is logged and kept as the
                // error.
                var messageResponse = await PosTerminal.InitTerminal(posTerminal.IP, posTerminal.Port.GetValueOrDefault(), posTerminal.DeviceName, posTerminal.Id, cancellationToken);

                if (!string.IsNullOrEmpty(messageResponse))
                {
                    LoggerService.AddToLog("Bankart", messageResponse, LogType.Error);
                    LastErrorMessage = messageResponse;
                    return false;
                }

                LoggerService.AddToLog("Bankart", "Terminal initialized", LogType.Info);
                // The dialog is shown only on success; the failure paths leave it to the caller.
                View.OnNext(true);

                return true;
            }

            // No cached Bankart terminal counts as a failure without any connection attempt.
            LastErrorMessage = "No terminal registered";
            return false;
        }
        catch (Exception e)
        {
            LastErrorMessage = e.Message;
            return false;
        }
    }

    /// <summary>
    /// Closes the connection only after a successful initialization, so repeat calls do nothing. If
    /// Close throws, the message goes to LastErrorMessage and TerminalInitialized stays true. It
    /// returns a completed task because Close is synchronous.
    /// </summary>
    private Task CloseTerminal()
    {
        try
        {
            if (TerminalInitialized)
            {
                PosTerminal.Close();
                TerminalInitialized = false;
                LoggerService.AddToLog("Bankart", "Terminal closed", LogType.Info);
            }
        }
        catch (Exception e)
        {
            LastErrorMessage = e.Message;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Runs a 0.01 payment against a fresh UUID as a test, only when PosTerminalConnected reports
    /// true. The callback ignores the result, so the outcome shows only through Status,
    /// LastErrorMessage and the subjects.
    /// </summary>
    public async Task ExecuteTest()
    {
        try
        {
            if (await PosTerminalConnected())
            {
                if (!SimulatePOS)
                {
                    var invoiceId = GuidHelper.GetUUID();
                    var totalAmount = 0.01M;

                    Action<POSTerminalResponseDto> action = delegate(POSTerminalResponseDto response) { };

                    await ExecutePaymentRequest(invoiceId, totalAmount, action, true);
                }
            }
        }
        catch (Exception e)
        {
            LastErrorMessage = e.Message;
        }
    }

    public async Task ExecuteCancel(CancellationToken cancellationToken = default)
    {
        try
        {
            if (TerminalInitialized && IsCancelable)
            {
                // Sends the protocol cancel request while the latest hold message allows
                // cancelling. The reply is discarded here, and the receive loop in
                // ProcessTransaction keeps reading.
                var result = await PosTerminal.Send(POSTerminalHelper.MakeCancelRequest(), cancellationToken, false);
            }
            else
            {
                // Otherwise cancels the token, which makes the next wait in the receive loop throw
                // and end ProcessTransaction through its generic failure callback. Before any
                // transaction the source is null and nothing happens.
                CancellationTokenSource?.Cancel();
            }
        }
        catch (Exception e)
        {
            LastErrorMessage = e.Message;
        }
    }

    /// <summary>
    /// Plays a Bankart exchange from canned replies without calling the terminal. The replies pass
    /// through the same framing, validation and parsing as real input. Returns the parsed answer
    /// data on an Answer, and null after an error, a cancel, a timeout or an exception. It updates
    /// Status, LastMessage, LastErrorMessage and View like the real flow but never creates a Log.
    /// </summary>
    public async Task<POSTerminalResponse?> ExecutePaymentRequestNoPOS(decimal paymentAmount, bool test = false, CancellationToken cancellationToken = default)
    {
        var request = POSTerminalHelper.MakeRequest(new POSTerminalRequest(GuidHelper.GetUUID(), paymentAmount));

        POSTerminalHelper.TerminalParseResponse? posTerminalParseResponse = new POSTerminalHelper.TerminalParseResponse();
        posTerminalParseResponse.Type = PosResponseType.Hold;
        var posTerminalResponse = new POSTerminalResponse();

        try
        {
            View.OnNext(true);
            LastMessage = Loc.GetPosHardwarePosTerminalSending();

            // No terminal call is made: each pass only checks the canned payment reply for ACK,
            // and the first pass that finds it ends the loop.
            for (var i = DelayRequestInterval; i < MaxRequestRetries; i++)
            {
                try
                {
                    var result = BankartTestResponse.POSTerminalTestResponsePayment;
                    if (result.Contains(ControlCharacters.ACK))
                    {
                        LastMessage = Loc.GetPosHardwarePosTerminalWaiting();
                        break;
                    }
                }catch
                {

                }

                if (i + 1 > MaxRequestRetries) posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.SendingError;
            }

            // Counts polls. Polls 1–3 return the card prompt, polls 4–6 the PIN prompt, and from
            // the 7th poll the approved reply, so with the 3-second wait an approval arrives after
            // about 21 seconds.
            var delayDem = 1;
            var now = DateTime.Now;
            while (posTerminalParseResponse.Type == PosResponseType.Hold && DateTime.Now < (now).AddMinutes(TransactionTimeoutMinutes))
            {
                // A cancelled token makes this wait throw. The outer catch turns that into a null
                // result with View hidden.
                await Task.Delay(3000, cancellationToken);

                try
                {
                    // With the variant fixed to "B", only the approved-with-PIN reply is used;
                    // every branch below replaces the initial result value.
                    var testResponseVariant = "B";
                    var result = "20000000VSTAVI/POTEGNI KART.";


                    if(delayDem < 4)
                    {
                        result = BankartTestResponse.ShowCardResponse;
                    }
                    else if(delayDem < 7)
                    {
                        result = BankartTestResponse.ShowEnterPinResponse;
                    }
                    else
                    {
                        if (testResponseVariant == "A")
                        {
                            result = BankartTestResponse.PosTerminalTestApprovedResponsePayment;
                        }

                        if (testResponseVariant == "B")
                        {
                            result = BankartTestResponse.PosTerminalTestApprovedPinResponsePayment;
                        }

                        if (testResponseVariant == "C")
                        {
                            result = BankartTestResponse.PosTerminalTestPartialApprovedResponsePayment;
                        }

                        if (testResponseVariant == "D")
                        {
                            result = BankartTestResponse.PosTerminalTestApprovedResponseMaestroPayment;
                        }

                        if (testResponseVariant == "E")
                        {
                            result = BankartTestResponse.PosTerminalTestApprovedPinResponseMaestroPayment;
                        }

                        if (testResponseVariant == "F")
                        {
                            result = BankartTestResponse.PosTerminalTestPartialApprovedResponseMaestroPayment;
                        }
                    }
                    result = BankartTestResponse.ForAmount(result, paymentAmount);





                    // Wraps the text as a real frame: STX, payload, ETX, then one trailing char
                    // holding the LRC computed over those three parts. ValidateResponse then
                    // checks the frame as it would terminal input.
                    result = ControlCharacters.STX + result + ControlCharacters.ETX +
                             (char)POSTerminalHelper.CalculateLRC(ControlCharacters.STX + result + ControlCharacters.ETX);


                    var lastMessage = POSTerminalHelper.GetLastMessage(result);

                    if (!string.IsNullOrEmpty(lastMessage))
                    {
                        var validResponse = POSTerminalHelper.ValidateResponse(lastMessage);

                        if (validResponse.Item1 == PosResponseValid.Valid)
                        {
                            var parseResponse = POSTerminalHelper.ParseResponse(validResponse.Item2!);
                            // A Hold reply keeps polling and shows its text as the latest message.
                            if (parseResponse != null && parseResponse.Type == PosResponseType.Hold)
                            {
                                Status = miteRen.Device.Common.Enums.TerminalStatus.Working;
                                posTerminalParseResponse = parseResponse;
                                LastMessage = posTerminalParseResponse.Message;
                            }
                            else if (parseResponse != null && parseResponse.Type == PosResponseType.Answer)
                            {
                                // Status becomes Success only when the answer carries data. Either
                                // way the Answer ends the simulation, and missing data also leaves
                                // LastErrorMessage set.
                                if (parseResponse.ResponseData != null)
                                {
                                    Status = miteRen.Device.Common.Enums.TerminalStatus.Success;
                                    posTerminalParseResponse = parseResponse;
                                    LastMessage = posTerminalParseResponse.Message;
                                }
                                else
                                {
                                    LastErrorMessage = Loc.GetPosHardwarePosTerminalError();
                                }

                                View.OnNext(false);
                                return (POSTerminalResponse)parseResponse.ResponseData;
                            }
                            else if (parseResponse != null && (parseResponse.Type == PosResponseType.Error ||
                                                               parseResponse.Type == PosResponseType.Cancel))
                            {
                                // Error maps to Status Error and Cancel to Status Cancel; both
                                // return null.
                                Status = parseResponse.Type == PosResponseType.Error
                                             ? miteRen.Device.Common.Enums.TerminalStatus.Error
                                             : miteRen.Device.Common.Enums.TerminalStatus.Cancel;

                                LastErrorMessage = parseResponse.Message;
                                View.OnNext(false);
                                posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.Error;
                                return null;
                            }
                            else
                            {
                                posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.Error;
                            }
                        }
                        else
                        {
                            // Invalid records ResponseError and IncorrectLRC records ControlError;
                            // any other result changes nothing, and polling goes on.
                            if (validResponse.Item1 == PosResponseValid.Invalid ||
                                validResponse.Item1 == PosResponseValid.Invalid)
                            {
                                posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.ResponseError;
                                LastErrorMessage = "";
                            }
                            else if (validResponse.Item1 == PosResponseValid.IncorrectLRC)
                            {
                                posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.ControlError;
                            }
                        }
                    }
                }
                catch
                {
                }

                // Advances the poll count even when the poll threw, so the scripted sequence keeps
                // moving.
                delayDem++;
            }

            // The loop leaves only on the time limit, because the response it tests changes only
            // to another Hold or to an Answer that returns.
            if (DateTime.Now > (now).AddMinutes(TransactionTimeoutMinutes))
            {
                Status = miteRen.Device.Common.Enums.TerminalStatus.Timeout;
                posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.TimeoutError;
                LastErrorMessage = Loc.GetPosHardwarePosTerminalTimeout();
            }
        }
        catch
        {
        }

        // Every ending that does not return an answer, including the caught exceptions, hides the
        // dialog and returns null.
        View.OnNext(false);
        return null;
    }

    public async Task ExecutePaymentRequest(string invoiceId, decimal paymentAmount, Action<POSTerminalResponseDto> transactionFinishedAction, bool test = false, CancellationToken cancellationToken = default)
    {
        // Disposes the previous transaction's source before the field is overwritten.
        CancellationTokenSource?.Dispose();
        // The linked source lets either the caller's token or ExecuteCancel stop this payment.
        CancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        var paymentRequest = new POSTerminalRequest(invoiceId, paymentAmount);
        await ProcessTransaction(paymentRequest, transactionFinishedAction, cancellationToken: CancellationTokenSource.Token);
    }

    public async Task VoidTransaction(string invoiceId, decimal paymentAmount, string transSeq, bool isLastTransaction, Action<POSTerminalResponseDto> transactionFinishedAction, Action OnVoidCancelled, CancellationToken cancellationToken = default)
    {
        // Same setup as a payment. OnVoidCancelled is passed on as the callback ProcessTransaction
        // runs when the terminal reports an error or a cancel.
        CancellationTokenSource?.Dispose();
        CancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

        var paymentRequest = CreateVoidRequest(invoiceId, paymentAmount, transSeq, isLastTransaction);
        await ProcessTransaction(paymentRequest, transactionFinishedAction, OnVoidCancelled, CancellationTokenSource.Token);
    }

    /// <summary>
    /// Builds the Bankart void request. The last transaction is voided with the last-transaction
    /// flag set and its original transaction number; any other transaction uses a void request
    /// with the amount sent positive.
    /// </summary>
    internal static POSTerminalRequest CreateVoidRequest(string invoiceId, decimal paymentAmount, string transSeq, bool isLastTransaction)
    {
        // Example: voiding -12.50 when it is not the last transaction sends 12.50 as a
        // VoidTransaction. When it is the last one, -12.50 is passed unchanged, along with the
        // flag and transSeq.
        return isLastTransaction
            ? new POSTerminalRequest(invoiceId, paymentAmount, true) { TransactionNumber = transSeq }
            : new POSTerminalRequest(invoiceId, Math.Abs(paymentAmount)) { TransactionType = TransactionType.VoidTransaction };
    }

    /// <summary>
    /// Runs one transaction from settings to final callback, through four stages: initialize, send,
    /// poll, then report. Handled endings call transactionFinishedAction and hide the dialog. An
    /// exception before the inner try, for example from GetSettings or MakeRequest, ends in the
    /// outer catch with only LastErrorMessage set and no callback.
    /// </summary>
    private async Task ProcessTransaction(POSTerminalRequest paymentRequest,
        Action<POSTerminalResponseDto> transactionFinishedAction, Action? transactionCancelled = null, CancellationToken cancellationToken = default)
    {
        try
        {
            var posSettings = await GetSettings();

            // When the saved settings ask miteRen to print, the request carries
            // PrinterFlag.miteRen. Missing settings leave the request's flag as it was.
            if (posSettings?.PrintWithMiteRen == true)
            {
                paymentRequest.PrinterFlag = PrinterFlag.miteRen;
            }

            var request = POSTerminalHelper.MakeRequest(paymentRequest);

            // Starts a fresh log for this transaction from the request's own values. The success
            // branch later overwrites DeviceId and TerminalId with the values the terminal
            // returns.
            Log = new InvoicePosTerminalLogDto
            {
                Amount = paymentRequest.PaymentAmount,
                Cashier = paymentRequest.CashierID,
                When = DateTime.Now,
                PaymentVoid = paymentRequest.TransactionType == TransactionType.VoidTransaction ? "STORNO" : "PLACILO",
                PosRequest = request,
                DeviceId = paymentRequest.TerminalID,
                TerminalId = paymentRequest.TerminalID,
                InvoiceId = paymentRequest.InvoiceId
            };

            POSTerminalHelper.TerminalParseResponse? posTerminalParseResponse = new POSTerminalHelper.TerminalParseResponse();
            posTerminalParseResponse.Type = PosResponseType.Hold;
            var posTerminalResponse = new POSTerminalResponse();

            try
            {
                #region TERMINAL INITIALIZATION

                // Both callers set the source beforehand, so this fallback creates one only if it
                // is null. The stored token is what InitializeTerminal receives.
                CancellationTokenSource ??= new CancellationTokenSource();
                CancellationToken = CancellationTokenSource.Token;

                LastMessage = Loc.GetPosHardwarePosTerminalEstablishingConnection();
                // Cancel is offered only while connecting. These pushes bypass IsCancelable, so
                // _cancelable keeps its previous value.
                Cancelable.OnNext(true);
                View.OnNext(true);
                var initializeResult = await InitializeTerminal(CancellationToken);
                TerminalInitialized = initializeResult;
                Cancelable.OnNext(false);
                _logSubject.OnNext(Log);

                if (TerminalInitialized)
                {
                    LastMessage = Loc.GetPosHardwarePosTerminalSending();

                    #region SEND REQUEST

                    // Two attempts, at i = 1 and i = 2. A reply with NAK, or one without ACK,
                    // leads to another attempt. NAK is tested first, so a reply holding both
                    // counts as NAK.
                    for (var i = DelayRequestInterval; i < MaxRequestRetries; i++)
                    {
                        try
                        {
                            // A non-Success send result stops at once, with no retry: its type
                            // becomes LocalErrorId and its raw text the response.
                            var result = await PosTerminal.Send(request, cancellationToken, true);
                            if (result.Item1 == POSTerminalResponseType.Success)
                            {
                                LoggerService.AddToLog("Bankart", $"Transaction initialized: {result.Item2}", LogType.Info);
                                if (result.Item2!.Contains(ControlCharacters.NAK))
                                {
                                    SenderName = TerminalLabel;
                                    LastMessage = "NAK";
                                    LoggerService.AddToLog(LogTag, "NAK after request -> retry", LogType.Warning);
                                }
                                else if (result.Item2!.Contains(ControlCharacters.ACK))
                                {
                                    SenderName = PosLabel;
                                    LastMessage = Loc.GetPosHardwarePosTerminalWaiting();
                                    break;
                                }
                                else
                                {
                                    SenderName = TerminalLabel;
                                    LastMessage = result.Item2!;
                                }
                            }
                            else
                            {
                                LoggerService.AddToLog("Bankart", $"Transaction initialization failed: {result.Item2}", LogType.Error);

                                transactionFinishedAction.Invoke(new POSTerminalResponseDto()
                                {
                                    POSTerminal = POSTerminal.Bankart,
                                    Request = request,
                                    Response = new POSTerminalResponse()
                                    {
                                        LocalErrorId = (int)result.Item1,
                                        ResponseAsString = result.Item2
                                    },
                                    Success = false
                                });

                                View.OnNext(false);
                                return;
                            }
                        }
                        catch
                        {
                            // An exception from Send counts as a failed attempt and goes on to the
                            // attempt check below; on the last attempt ConfirmationError then
                            // replaces SendingError.
                            posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.SendingError;
                            LastErrorMessage = Loc.GetPosHardwarePosTerminalSendError();
                        }

                        // Trace: on i = 1 the test is 2 >= 3, which is false, so a second attempt
                        // follows; on i = 2 it is 3 >= 3, which is true, so the transaction fails
                        // here.
                        if (i + 1 >= MaxRequestRetries)
                        {
                            LoggerService.AddToLog("Bankart", "Transaction initialization failed", LogType.Error);

                            if (Log != null)
                            {
                                Log.Responses.Add($"Error {DateTime.Now:HH:mm:ss.fff}: {LastErrorMessage}");
                                // ErrorId marks where a transaction failed: "3" for sending, "1"
                                // for connecting, "6" for a terminal error or cancel, and "0" for
                                // the generic ending.
                                Log.ErrorId = "3";
                                Log.Error = "Transaction initialization failed";
                                _logSubject.OnNext(Log);
                            }

                            posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.ConfirmationError;
                            LastErrorMessage = Loc.GetPosHardwarePosTerminalNAKError();
                            await CloseTerminal();
                            transactionFinishedAction.Invoke(new POSTerminalResponseDto()
                            {
                                POSTerminal = POSTerminal.Bankart,
                                Request = request,
                                Response = posTerminalResponse,
                                Success = false
                            });

                            View.OnNext(false);
                            return;
                        }
                    }

                    #endregion
                }
                else
                {
                    // The localized connection error replaces InitializeTerminal's own text in
                    // LastErrorMessage. The terminal is not closed here because initialization did
                    // not set TerminalInitialized.
                    posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.ConnectionError;
                    LastErrorMessage = Loc.GetPosHardwarePosTerminalConnError();
                    LoggerService.AddToLog("Bankart", "Error connecting to POS terminal", LogType.Error);

                    if (Log != null)
                    {
                        Log.Responses.Add($"Error {DateTime.Now:HH:mm:ss.fff}: {LastErrorMessage}");
                        Log.ErrorId = "1";
                        Log.Error = "Error connecting to POS terminal";
                        _logSubject.OnNext(Log);
                    }

                    transactionFinishedAction.Invoke(new POSTerminalResponseDto()
                    {
                        POSTerminal = POSTerminal.Bankart,
                        Request = request,
                        Response = new POSTerminalResponse()
                        {
                            LocalErrorId = posTerminalResponse.LocalErrorId,
                            ResponseAsString = LastErrorMessage
                        },
                        Success = false
                    });

                    View.OnNext(false);
                    return;
                }

                #region RECEIVE POSTERMINAL RESPONSE

                // The two-minute limit starts once the request is acknowledged, not when the
                // transaction began.
                var now = DateTime.Now;
                // Only Hold and ExtendedHold keep the loop going. The tested response changes only
                // in the hold branch or in the Answer branch, which returns, so otherwise the loop
                // ends on the time limit.
                while ((posTerminalParseResponse.Type == PosResponseType.Hold ||
                        posTerminalParseResponse.Type == PosResponseType.ExtendedHold) &&
                       DateTime.Now < (now).AddMinutes(TransactionTimeoutMinutes))
                {
                    // Each pass first logs the terminal's latest hold message under the Terminal
                    // label, then switches back to POS for the lines written while reading.
                    SenderName = TerminalLabel;
                    LastMessage = posTerminalParseResponse.Message;

                    // This wait sits outside the inner try, so a cancelled token throws here and
                    // jumps to the catch after the loop, which leads to the generic failure
                    // callback. At the 100 ms minimum, about 1200 passes fit in two minutes, fewer
                    // as reads take time.
                    await Task.Delay(PosTerminalResponseDelay, cancellationToken);

                    SenderName = PosLabel;

                    try
                    {
                        var responseString = await PosTerminal.Read(cancellationToken);

                        // One read can hold several frames. Each frame is validated and answered
                        // on its own, in order.
                        foreach (var message in POSTerminalHelper.ExtractFrames(responseString))
                        {
                            if (string.IsNullOrEmpty(message)) continue;
                            LoggerService.AddToLog("Bankart", $"Message: {message}", LogType.Info);

                            var validResponse = POSTerminalHelper.ValidateResponse(message);
                            if (validResponse.Item1 == PosResponseValid.Valid)
                            {
                                // Every valid frame is acknowledged before it is parsed, whatever
                                // its type.
                                await PosTerminal.SendACK(cancellationToken);

                                if (Log != null)
                                {
                                    Log.Responses.Add($"POS {DateTime.Now:HH:mm:ss.fff}: ACK");
                                    _logSubject.OnNext(Log);
                                }

                                var parseResponse = POSTerminalHelper.ParseResponse(validResponse.Item2!);
                                if (parseResponse != null && (parseResponse.Type == PosResponseType.Hold ||
                                                               parseResponse.Type == PosResponseType.ExtendedHold))
                                {
                                    Status = miteRen.Device.Common.Enums.TerminalStatus.Working;
                                    posTerminalParseResponse = parseResponse;

                                    // A '/' in the hold text enables cancelling, which switches
                                    // ExecuteCancel to sending the cancel request; any other text
                                    // disables it.
                                    if (posTerminalParseResponse.Message.Contains('/'))
                                    {
                                        IsCancelable = true;
                                    } else
                                    {IsCancelable = false;}
                                }
                                else if (parseResponse != null && parseResponse.Type == PosResponseType.Answer)
                                {
                                    // The callback below reports Success = true in both cases.
                                    // Missing ResponseData shows only in LastErrorMessage and in
                                    // the log fields staying unfilled.
                                    if (parseResponse.ResponseData != null)
                                    {
                                        Status = miteRen.Device.Common.Enums.TerminalStatus.Success;
                                        posTerminalParseResponse = parseResponse;
                                        IsCancelable = false;
                                    }
                                    else
                                    {
                                        IsCancelable = false;
                                        LastErrorMessage = Loc.GetPosHardwarePosTerminalError();
                                    }

                                    await CloseTerminal();

                                    if (Log != null)
                                    {
                                        // Copies the transaction number, authorization code, card
                                        // company, date and time, and terminal id into the log,
                                        // and stores the whole response as JSON in Slip.
                                        if (parseResponse.ResponseData is POSTerminalResponse response)
                                        {
                                            Log.Responses.Add(response.ResponseAsString);
                                            Log.TransactionId = response.TransactionNumber;
                                            Log.RefferenceId = response.AuthorizationCode;
                                            Log.CardName = response.CompanyName;
                                            Log.DateTime = POSTerminalHelper.GetDateTime(response.TransactionDate, response.TransactionTime);
                                            Log.DeviceId = response.TerminalID;
                                            Log.TerminalId = response.TerminalID;

                                            Log.Slip = JsonSerializer.Serialize(response);

                                            _logSubject.OnNext(Log);
                                        }
                                    }

                                    if (Log != null)
                                    {
                                        // Saves immediately instead of waiting for a batch. If the
                                        // save throws, the catch below swallows it, skipping the
                                        // callback, and the loop keeps reading.
                                        await SaveLog(Log, cancellationToken);
                                    }

                                    transactionFinishedAction.Invoke(new POSTerminalResponseDto()
                                    {
                                        POSTerminal = POSTerminal.Bankart,
                                        Request = request,
                                        Response = parseResponse.ResponseData,
                                        Success = true
                                    });

                                    View.OnNext(false);
                                    LoggerService.AddToLog("Bankart", "Transaction finished", LogType.Info);
                                    return;
                                }
                                else if (parseResponse != null && (parseResponse.Type == PosResponseType.Error ||
                                                                   parseResponse.Type == PosResponseType.ExtendedError || parseResponse.Type == PosResponseType.Cancel))
                                {
                                    // Only Error maps to Status Error; ExtendedError and Cancel
                                    // both map to Cancel.
                                    Status = parseResponse.Type == PosResponseType.Error ? miteRen.Device.Common.Enums.TerminalStatus.Error : miteRen.Device.Common.Enums.TerminalStatus.Cancel;
                                    IsCancelable = false;

                                    LastErrorMessage = parseResponse.Message;

                                    posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.Error;
                                    await CloseTerminal();
                                    // The cancel callback runs before the log is updated and
                                    // before transactionFinishedAction.
                                    transactionCancelled?.Invoke();

                                    if (Log != null)
                                    {
                                        Log.Responses.Add(posTerminalResponse.ResponseAsString);
                                        Log.ErrorId = "6";
                                        Log.Error = LastErrorMessage;
                                        _logSubject.OnNext(Log);
                                    }

                                    transactionFinishedAction.Invoke(new POSTerminalResponseDto()
                                    {
                                        POSTerminal = POSTerminal.Bankart,
                                        Request = request,
                                        Response = posTerminalResponse,
                                        Success = false
                                    });

                                    View.OnNext(false);
                                    LoggerService.AddToLog("Bankart", "Transaction error", LogType.Error);

                                    if (Log != null)
                                    {
                                        Log.Responses.Add($"Error {DateTime.Now:HH:mm:ss.fff}: {LastErrorMessage}");
                                        _logSubject.OnNext(Log);
                                    }

                                    return;
                                }
                                else
                                {
                                    // Any other parsed type, or a null parse, records Error while
                                    // the loop keeps waiting.
                                    posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.Error;
                                }
                            }
                            else
                            {
                                // An Invalid frame gets no NAK. Other failed validations, such as
                                // IncorrectLRC, are answered with NAK.
                                if (validResponse.Item1 != PosResponseValid.Invalid)
                                {
                                    await PosTerminal.SendNAK(cancellationToken);
                                }

                                // The NAK line is logged in both cases.
                                if (Log != null)
                                {
                                    Log.Responses.Add($"POS {DateTime.Now:HH:mm:ss.fff}: NAK");
                                    _logSubject.OnNext(Log);
                                }

                                if (validResponse.Item1 == PosResponseValid.Invalid ||
                                    validResponse.Item1 == PosResponseValid.Invalid)
                                {
                                    // Invalid records ResponseError and IncorrectLRC records
                                    // ControlError. Each adds its own error line to the log before
                                    // polling continues.
                                    posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.ResponseError;
                                    LastErrorMessage = Loc.GetPosHardwarePosTerminalLRCNAKError();

                                    if (Log != null)
                                    {
                                        Log.Responses.Add($"Error {DateTime.Now:HH:mm:ss.fff}: {LastErrorMessage}");
                                        _logSubject.OnNext(Log);
                                    }
                                }
                                else if (validResponse.Item1 == PosResponseValid.IncorrectLRC)
                                {
                                    posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.ControlError;
                                    LastErrorMessage = Loc.GetPosHardwarePosTerminalResponseError();

                                    if (Log != null)
                                    {
                                        Log.Responses.Add($"Error {DateTime.Now:HH:mm:ss.fff}: {LastErrorMessage}");
                                        _logSubject.OnNext(Log);
                                    }
                                }

                                LoggerService.AddToLog("Bankart", $"Response invalid: {validResponse}", LogType.Error);
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // Marks the timeout; the generic ending below then reports it.
                if (DateTime.Now > now.AddMinutes(TransactionTimeoutMinutes))
                {
                    Status = miteRen.Device.Common.Enums.TerminalStatus.Timeout;
                    posTerminalResponse.LocalErrorId = (int)POSTerminalResponseType.TimeoutError;
                    LastErrorMessage = Loc.GetPosHardwarePosTerminalTimeout();
                    LoggerService.AddToLog(LogTag, "Transaction timeout", LogType.Error);
                }
                else if (Log != null)
                {
                    Log.Responses.Add($"POS {DateTime.Now:HH:mm:ss.fff}: Unexpected error");
                    _logSubject.OnNext(Log);
                }
            }
            catch
            { }

            // Generic ending, reached after a timeout or after an exception caught above,
            // including a cancellation. The callback carries posTerminalResponse with the last
            // LocalErrorId set, or its default if no branch set one.
            await CloseTerminal();

            if (Log != null)
            {
                Log.Responses.Add(posTerminalResponse.ResponseAsString);
                Log.ErrorId = "0";
                Log.Error = $"Transaction error: {JsonSerializer.Serialize(posTerminalResponse)}";
                _logSubject.OnNext(Log);
            }

            transactionFinishedAction.Invoke(new POSTerminalResponseDto()
            {
                POSTerminal = POSTerminal.Bankart,
                Request = request,
                Response = posTerminalResponse,
                Success = false
            });
            View.OnNext(false);
            LoggerService.AddToLog(LogTag, $"Transaction error: {posTerminalResponse}", LogType.Error);

            #endregion

            #endregion



        }
        catch (Exception e)
        {
            // Exceptions here bypass the callback and leave View as it was.
            LastErrorMessage = e.Message;
        }
    }

    /// <summary>
    /// Returns the cached result when there is one and otherwise probes once. If the probe throws,
    /// TerminalConnected stays null, the answer is false, and the next call probes again.
    /// </summary>
    public async Task<bool> PosTerminalConnected()
    {
        if (TerminalConnected != null)
            return (bool)TerminalConnected;

        await ResetConnection();

        return TerminalConnected != null && (bool)TerminalConnected;
    }

    /// <summary>
    /// Probes the cached Bankart terminal and stores whether it answered. A missing terminal stores
    /// false, while an exception from the connection calls leaves the previous value in place.
    /// </summary>
    public async Task ResetConnection()
    {
        try
        {
            var posTerminal = (await PosHardwareCacheService.GetPosTerminals()).Where(f => f.TypeId == POSTerminal.Bankart.ToString()).FirstOrDefault();

            if (posTerminal != null)
            {
                try
                {
                    // TryConnection runs first, and IsTerminalConnected then supplies the value
                    // that is stored.
                    await PosTerminal.TryConnection(posTerminal.IP!, posTerminal.Port.GetValueOrDefault());
                    TerminalConnected = await PosTerminal.IsTerminalConnected();
                }
                catch
                {
                }
            }
            else
            {
                TerminalConnected = false;
            }
        }
        catch (Exception e)
        {
            LastErrorMessage = e.Message;
        }
    }

    /// <summary>
    /// Saves the log through the SetPOSTerminalLogCommand sent by MediatR and returns the stored
    /// copy on success. Exceptions from the handler reach the caller.
    /// </summary>
    private async Task<InvoicePosTerminalLogDto?> SaveLog(InvoicePosTerminalLogDto log, CancellationToken cancellationToken = default)
    {
        var command = new SetPOSTerminalLogCommand
        {
            Log = log
        };
        var result = await Mediator.Send(command, cancellationToken);

        // A failed result, a missing result and a result without Data all give null.
        if (result != null && result.Succeeded && result.Data != null)
        {
            return result.Data;
        }

        return null;
    }
}
