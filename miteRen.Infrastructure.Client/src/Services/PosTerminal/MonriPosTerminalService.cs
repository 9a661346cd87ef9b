/*
 * Drives a network card-payment terminal through the ePay library's ePayInterface and exposes its
 * progress to the UI through three Rx subjects. InitializeTerminal creates the interface once,
 * subscribes its events and opens the connection. BeginTransaction and VoidTransaction reuse that
 * instance, lazily initializing it if needed. Each runs a sale or void followed by a confirmation,
 * and reports the outcome only through the supplied callback. Library events rewrite LastMessage,
 * which pushes each prompt to Message subscribers. View and Cancelable tell the UI when to show
 * the payment dialog and its cancel option.
 */
using System.Reactive.Subjects;
using System.Text.Json;
using Dratetia.ePay;
using Dratetia.ePay.Messages;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using MediatR;
using miteRen.Common.DTOs;
using miteRen.Common.DTOs.Document.Invoice;
using miteRen.Common.Enumerations;
using miteRen.Common.Helpers;
using miteRen.Common.Models;
using miteRen.Core.Application.Client.Features.Invoice.Queries;
using miteRen.Core.Application.Client.Features.PosHardware.DTOs;
using miteRen.Core.Application.Client.Services.PosTerminal;
using miteRen.Device.Common.Enums;
using miteRen.Device.Common.Model;
using miteRen.Logger.Interfaces;

namespace miteRen.Infrastructure.Client.Services.PosTerminal
{
    public class MonriPosTerminalService : IMonriPosTerminalService
    {
        #region Properties
        /// <summary>
        /// Collaborators are injected once in the constructor and never replaced afterwards.
        /// </summary>
        private ILogger Logger { get; }
        private ClientLocalizer Loc { get; }
        private IMediator Mediator { get; }
        /// <summary>
        /// The single library instance shared by every operation. It is null until
        /// InitializeTerminal has run, and once created it is never cleared or recreated.
        /// </summary>
        private ePayInterface _ePay;
        /// <summary>
        /// The terminal from the most recent call. BeginTransaction and VoidTransaction overwrite
        /// it on every call, even when _ePay already exists.
        /// </summary>
        private PosHardwareDto PosTerminal { get; set; }
        public TerminalStatus Status { get; set; }
        private string _lastMessage;

        /// <summary>
        /// Every assignment publishes the new text on Message before storing it, so subscribers
        /// receive even an empty string.
        /// </summary>
        public string LastMessage 
        {
            get { return _lastMessage; }
            set
            {
                Message.OnNext(value);
                _lastMessage = value;
            }
        }
        public string LastErrorMessage { get; set; }
        public bool SimulatePOS { get; private set; }
        /// <summary>
        /// Fixed to LastInvoiceOnly, so SupportsVoid is always true for this terminal.
        /// </summary>
        public PosTerminalVoidScope VoidScope => PosTerminalVoidScope.LastInvoiceOnly;
        public bool SupportsVoid => VoidScope != PosTerminalVoidScope.None;
        #endregion

        #region Observables 
        /// <summary>
        /// Plain Subject, so late subscribers miss messages already sent. The two BehaviorSubjects
        /// below replay their latest value, starting at false.
        /// </summary>
        public ISubject<string> Message { get; set; }
        public ISubject<bool> View { get; set; }
        public ISubject<bool> Cancelable { get; set; }
        #endregion

        public MonriPosTerminalService(ILogger logger, ClientLocalizer loc, IMediator mediator)
        {
            Logger = logger;
            Loc = loc;
            Mediator = mediator;
            Message = new Subject<string>();
            View = new BehaviorSubject<bool>(false);
            Cancelable = new BehaviorSubject<bool>(false);
        }

        #region Initialization
        /// <summary>
        /// Runs only once per service instance: if _ePay already exists, the call returns
        /// immediately, even for a different terminal. A null terminal is also ignored.
        /// </summary>
        public async Task InitializeTerminal(PosHardwareDto posTerminal)
        {
            if (_ePay != null)
            {
                return;
            }

            if (posTerminal == null)
            {
                return;
            }

            PosTerminal = posTerminal;

            // Settings JSON is parsed before the try block, so a parse failure propagates to the
            // caller. A null result only skips the CheckTerminalState call below.
            PosHardwarePosTerminalSettings? settings = JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(PosTerminal.Settings);
            try
            {
                // The library logs through an adapter wrapping the injected logger.
                _ePay = new Dratetia.ePay.ePayInterface(new MonriLogger(Logger));
                _ePay.InfoMessageReceived += EPay_InfoMessageReceived;
                _ePay.PinPadStatusMessageReceived += EPay_PinPadStatusMessageReceived;
                _ePay.ConfirmAmount += EPay_ConfirmAmount;
                _ePay.CardReaderStatusMessageReceived += EPay_CardReaderStatusMessageReceived;

                _ePay.CommTrace += EPay_CommTrace;
                _ePay.ResolveWaitingConfirm += EPay_ResolveWaitingConfirm;
                _ePay.ResolveWaitingCompletion += EPay_ResolveWaitingCompletion;
                _ePay.ResolvedWaitingCompletionDetails += EPay_ResolvedWaitingCompletionDetails;
                _ePay.ResolveWaitingVoiceAuthorisation += EPay_ResolveWaitingVoiceAuthorisation;
                _ePay.ResolvedWaitingVoiceAuthorisationDetails += EPay_ResolvedWaitingVoiceAuthorisationDetails;

                // Status and messages are reset before SetUp. Setting LastMessage here also emits
                // an empty string on Message.
                Status = TerminalStatus.Success;
                LastErrorMessage = string.Empty;
                LastMessage = string.Empty;

                if (!_ePay.IsSetUp)
                {
                    // A missing port becomes 0 through GetValueOrDefault. The Resolve flags let
                    // the library resolve waiting confirmations, completions and voice
                    // authorisations, including during a transaction. HoldConnectionOpen keeps one
                    // connection across calls.
                    _ePay.SetUp(new ePayInterfaceSettings
                    {
                        IP = posTerminal.IP,
                        Port = posTerminal.Port.GetValueOrDefault(),
                        Timeout = 65000,
                        AllowResolvingDuringTransaction = true,
                        ResolveWaitingCompletion = true,
                        ResolveWaitingConfirmation = true,
                        ResolveWaitingVoiceAuthorisation = true,
                        HoldConnectionOpen = true,
                        VerboseLogging = false,
                        CommTrace = false
                    });
                }

                _ePay.OpenConnection();

                // The terminal state is queried only when the settings parsed and the connection
                // succeeded; otherwise initialization ends quietly.
                if (settings != null && _ePay.IsConnected() && _ePay.IsSetUp)
                {
                    _ePay.CheckTerminalState(settings.TerminalId);
                }

                await Task.CompletedTask;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Short-circuits to false when the terminal was never initialized, without touching the
        /// library.
        /// </summary>
        public async Task<bool> PosTerminalConnected()
        {
            return _ePay != null && await Task.FromResult(_ePay.IsConnected());
        }

        /// <summary>
        /// Closes the connection only if it is open, then always reopens it. Errors are not
        /// propagated, and without an instance nothing happens.
        /// </summary>
        public async Task ResetConnection()
        {
            if (_ePay == null)
            {
                return;
            }
            try
            {
                if (_ePay.IsConnected())
                {
                    _ePay.CloseConnection();                    
                }
                _ePay.OpenConnection();
            }
            catch
            {

            }
            await Task.CompletedTask;
        }
        #endregion

        #region Transaction
        /// <summary>
        /// The outcome is reported only through transactionFinishedAction; the returned task
        /// carries no result. Each failure branch below sends Success false with the localized
        /// connection-error text and hides the dialog.
        /// </summary>
        public async Task BeginTransaction(PosHardwareDto posTerminal, decimal amount, Action<POSTerminalResponseDto> transactionFinishedAction, bool test = false, CancellationToken cancellationToken = default)
        {
            PosTerminal = posTerminal;

                if (_ePay == null)
                {
                    await InitializeTerminal(PosTerminal);
                }

                if (_ePay != null)
                {
                    // Reuses an open connection, otherwise tries to open one and treats a false
                    // return as a connection failure.
                    if (_ePay.IsConnected() || _ePay.OpenConnection())
                    {
                    // Settings come from the terminal passed to this call, so TerminalId can
                    // differ from the one used at initialization.
                    PosHardwarePosTerminalSettings? settings = JsonSerializer.Deserialize<PosHardwarePosTerminalSettings>(PosTerminal.Settings);
                    if (settings != null && _ePay != null)
                        {
                            View.OnNext(true);
                            Cancelable.OnNext(true);

                            // Converts to the smallest currency unit by truncation toward zero:
                            // 12.34 becomes 1234, and 12.345 also becomes 1234.
                            int convertedAmount = (int)(amount * 100);


                            // The sale and its confirmation run inside the delegate given to
                            // TaskHelper.ExecuteTask.
                            TaskHelper.ExecuteTask(async (a) =>
                            {
                                ePayTransactionResponse? result = _ePay.PerformSale(settings.TerminalId, convertedAmount);
                                // Cancel is offered only until PerformSale returns; confirmation
                                // that follows cannot be cancelled from the UI.
                                Cancelable.OnNext(false);

                                // Success needs three conditions in turn: an approved sale, a
                                // confirmation without error, and a confirm response with
                                // Confirmed true. Failing any one falls through to the failure
                                // report.
                                if (result != null && result.TransactionDetails != null && result.TransactionDetails.Status == ePayTrRsp.TransactionStatus.Approved)
                                {
                                    LastMessage = Loc.GetPosHardwarePosTerminalProcessing();
                                    var confirmResponse = _ePay.ConfirmTransaction(result.TransactionDetails.TerminalId, result.TransactionDetails.InvoiceNumber);
                                    if (confirmResponse is not null && confirmResponse.HasErrorOccured is false)
                                    {
                                        if (confirmResponse.ActualResponse is ePayTrConfirmRsp { Confirmed: true })
                                        {
                                            // The reported Response is the sale's response, not
                                            // the confirmation's.
                                            transactionFinishedAction.Invoke(new POSTerminalResponseDto() { POSTerminal = POSTerminal.Monri, Success = true, Request = amount, Response = result.ActualResponse });
                                            View.OnNext(false);
                                            return;
                                        }
                                    }
                                }

                            // Response may be null when PerformSale returned nothing. On this path
                            // View is not set back to false inside the delegate.
                            transactionFinishedAction.Invoke(new POSTerminalResponseDto() { POSTerminal = POSTerminal.Monri, Success = false, Request = amount, Response = result?.ActualResponse });

                            await Task.CompletedTask;
                            }, null);
                        }
                        else
                        {
                            View.OnNext(false);
                            transactionFinishedAction.Invoke(new POSTerminalResponseDto() { POSTerminal = POSTerminal.Monri, Success = false, Response = Loc.GetExceptionConnectionError() });
                        }
                    }
                    else
                    {
                        View.OnNext(false);
                        transactionFinishedAction.Invoke(new POSTerminalResponseDto() { POSTerminal = POSTerminal.Monri, Success = false, Response = Loc.GetExceptionConnectionError() });
                    }
                }
                else
                {
                    View.OnNext(false);
                    transactionFinishedAction.Invoke(new POSTerminalResponseDto() { POSTerminal = POSTerminal.Monri, Success = false, Response = Loc.GetExceptionConnectionError() });
                }

            await Task.CompletedTask;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// These handlers are attached in InitializeTerminal and turn terminal prompts into
        /// LastMessage text, which reaches the UI through Message.
        /// </summary>
        private void EPay_InfoMessageReceived(object? sender, InfoMessageEventArgs e)
        {
            LastMessage = e.Message.Additional;
        }

        private void EPay_CommTrace(object? sender, CommTraceEventArgs e)
        {

        }

        private void EPay_CardReaderStatusMessageReceived(object? sender, CardReaderStatusEventArgs e)
        {
            LastMessage = Loc.GetPosHardwarePosTerminalPresentCard();
        }
        
        private void EPay_PinPadStatusMessageReceived(object? sender, PinPadStatusEventArgs e)
        {
            // The terminal's own pin-pad message text is passed into the localized prompt.
            LastMessage = Loc.GetPosHardwarePosTerminalEnterPin(e.Message.Message);
        }

        private void EPay_ConfirmAmount(object? sender, ConfirmAmountEventArgs e)
        {

        }

        /// <summary>
        /// Confirms the pending transaction the library reports, using its terminal name and
        /// invoice number, but only when connected and set up. The approved message is set in every
        /// case, even when no confirmation was sent.
        /// </summary>
        private void EPay_ResolveWaitingConfirm(object? sender, WaitingConfirmEventArgs e)
        {
            if (_ePay != null && _ePay.IsConnected() && _ePay.IsSetUp)
            {
                _ePay.ConfirmTransaction(e.TerminalName, e.UnfinishedTransactionDetail.InvoiceNumber);
                View.OnNext(false);
            }
            LastMessage = Loc.GetPosHardwarePosTerminalTransactionApproved();
        }

        private void EPay_ResolvedWaitingCompletionDetails(object? sender, ResolvedWaitingCompletionDetailsEventArgs e)
        {
            // Shows the terminal's raw completion message text without localization.
            LastMessage = e.CompletionResponse.ActualResponse.ActualMessage;
        }

        private void EPay_ResolveWaitingCompletion(object? sender, WaitingCompletionEventArgs e)
        {

        }

        private void EPay_ResolveWaitingVoiceAuthorisation(object? sender, WaitingVoiceAuthorisationEventArgs e)
        {

        }

        private void EPay_ResolvedWaitingVoiceAuthorisationDetails(object? sender, ResolvedWaitingVoiceAuthorisationDetailsEventArgs e)
        {

        }
        #endregion

        #region Terminal settings and logs

        /// <summary>
        /// Sends the library's cancel command only when connected and set up; otherwise it does
        /// nothing.
        /// </summary>
        public async Task CancelTransaction()
        {
            if (_ePay != null && _ePay.IsConnected() && _ePay.IsSetUp)
            {
                _ePay.CancelCommand();
            }

            await Task.CompletedTask;
        }

        /// <summary>
        /// Voids a stored transaction identified by invoice and transaction sequence. An approved
        /// and confirmed void reports through transactionFinishedAction. A failed void also reports
        /// there, with Success false. Connection or lookup failures call OnVoidCancelled instead.
        /// </summary>
        public async Task VoidTransaction(PosHardwareDto posTerminal, string invoiceId, string transSeq,
            Action<POSTerminalResponseDto> transactionFinishedAction, Action OnVoidCancelled, CancellationToken cancellationToken = default) 
        {
            PosTerminal = posTerminal;

            if (_ePay == null)
            {
                await InitializeTerminal(PosTerminal);
            }

            // If initialization left _ePay null, neither callback runs and View is left unchanged.
            if (_ePay != null)
            {
                if (_ePay.IsConnected() || _ePay.OpenConnection())
                {
                    GetMonriPosTerminalLogQuery query = new GetMonriPosTerminalLogQuery() { InvoiceId = invoiceId, TransactionSequence = transSeq };
                    // The terminal id, invoice number and authorized amount needed for the void
                    // come from a log entry fetched through the mediator. A missing or failed
                    // entry cancels the void.
                    Result<InvoiceMonriPosTerminalLogDto?> result = await Mediator.Send(query, cancellationToken);

                    if (result is not null && result.Succeeded && result.Data is not null)
                    {
                        InvoiceMonriPosTerminalLogDto log = result.Data!;
                        if (_ePay != null)
                        {
                            View.OnNext(true);

                            TaskHelper.ExecuteTask(async (a) =>
                            {
                                // Both amount arguments are the log's AuthorizedAmount, which is
                                // also the Request in the reported result.
                                ePayTransactionResponse? voidResult = _ePay.PerformVoid(log.TerminalId, log.InvoiceNumber, log.AuthorizedAmount, log.AuthorizedAmount);

                                // The same approve, confirm and Confirmed checks as the sale
                                // decide success. Only the confirmed path hides the dialog here.
                                if (voidResult != null && voidResult.TransactionDetails != null && voidResult.TransactionDetails.Status == ePayTrRsp.TransactionStatus.Approved)
                                {
                                    LastMessage = Loc.GetPosHardwarePosTerminalProcessing();
                                    var confirmResponse = _ePay.ConfirmTransaction(voidResult.TransactionDetails.TerminalId, voidResult.TransactionDetails.InvoiceNumber);
                                    if (confirmResponse is not null && confirmResponse.HasErrorOccured is false)
                                    {
                                        if (confirmResponse.ActualResponse is ePayTrConfirmRsp { Confirmed: true })
                                        {
                                            transactionFinishedAction.Invoke(new POSTerminalResponseDto() { POSTerminal = POSTerminal.Monri, Success = true, Request = log.AuthorizedAmount, Response = voidResult?.ActualResponse });
                                            View.OnNext(false);
                                            return;
                                        }
                                    }
                                }

                                transactionFinishedAction.Invoke(new POSTerminalResponseDto() { POSTerminal = POSTerminal.Monri, Success = false, Request = log.AuthorizedAmount, Response = voidResult?.ActualResponse });

                                await Task.CompletedTask;
                            }, null);
                        }
                        else
                        {
                            View.OnNext(false);
                            OnVoidCancelled();
                        }
                    }
                    else
                    {
                        View.OnNext(false);
                        OnVoidCancelled();
                    }
                }
                else
                {
                    View.OnNext(false);
                    OnVoidCancelled();
                }
            }


        }
        #endregion

    }

}
