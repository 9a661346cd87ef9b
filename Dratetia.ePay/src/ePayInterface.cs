/*
 * Exposes the ECR side of the ePay terminal protocol on top of a single ePayComm connection. SetUp
 * creates that connection from ePayInterfaceSettings, and most public methods throw while IsSetUp
 * is false, so SetUp must run first. A typical operation validates its arguments, builds a request
 * object, calls _comm.SendAndReceive under a Stopwatch, and turns a send failure into a
 * CommunicationFailure or an error coded -3 or -1 according to the shared _forceCloseSocket flag.
 * Transaction responses then go through Resolve, which can raise events so the ECR settles a
 * transaction the terminal reports as unfinished, and then resends the original request.
 * Unsolicited messages from the connection arrive in _comm_AsyncMessageReceived and are routed to
 * the matching event. CloseConnection and OpenConnection set and clear _forceCloseSocket around
 * disconnects.
 */
using System;
using System.Diagnostics;
using Dratetia.ePay.Messages;
using Dratetia.ePay.Messages.Async;
using Dratetia.ePay.Messages.Internal;
using System.Threading;

namespace Dratetia.ePay
{
    /// <summary>
    /// This class contains all public API methods for ePay interface.
    /// </summary>
    public class ePayInterface
    {
        #region Constants
        #endregion

        #region Proerties
        /// <summary>
        /// Set to true by CloseConnection just before it disconnects, and back to false by
        /// OpenConnection. Every failure path reads it to choose between code -3 (forced disconnect
        /// by ECR) and -1 (failed to read), as listed in CommsFailure. The setter is public, so a
        /// caller can also change it directly and alter how later failures are reported.
        /// </summary>
        public bool _forceCloseSocket { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// Catch-all for unsolicited messages. Info, card reader and pin pad messages reach it only
        /// when their own event has no subscribers. Confirm-amount requests never reach it.
        /// </summary>
        public event EventHandler<AsyncMessageEventArgs> AsyncMessageReceived;
        /// <summary>
        /// Receives ePayInfoMsg instances. While this event has a subscriber, AsyncMessageReceived
        /// does not get info messages.
        /// </summary>
        public event EventHandler<InfoMessageEventArgs> InfoMessageReceived;
        public event EventHandler<CardReaderStatusEventArgs> CardReaderStatusMessageReceived;
        public event EventHandler<PinPadStatusEventArgs> PinPadStatusMessageReceived;
        /// <summary>
        /// Raised for each ePayConfirmAmountReq. The handler fills ConfirmedAmount,
        /// CancelTransaction, DontRespond, custom data and AcquirerTid on the args. With no
        /// subscriber, RespondToConfirmAmountRequest cancels the transaction on its own.
        /// </summary>
        public event EventHandler<ConfirmAmountEventArgs> ConfirmAmount;
        /// <summary>
        /// Re-raises the connection's trace events with this instance as the sender. It does
        /// nothing when no one subscribes.
        /// </summary>
        public event EventHandler<CommTraceEventArgs> CommTrace;
        /// <summary>
        /// Raised from ResolveWaitingConfirmCommand when a response reports WaitingConfirmCommand.
        /// The handler chooses DoNothing, ConfirmTransactionAndRetry or RejectTransactionAndRetry
        /// through ResolveWith and may set an EcrTag, which is echoed back later.
        /// </summary>
        public event EventHandler<WaitingConfirmEventArgs> ResolveWaitingConfirm;
        /// <summary>
        /// Reports the outcome of a confirm or reject command sent while resolving. It is raised
        /// both for a pending transaction and for the completion transaction created in
        /// ResolveWaitingCompletionCommand.
        /// </summary>
        public event EventHandler<ResolvedWaitingConfirmDetailsEventArgs> ResolvedWaitingConfirmDetails;
        /// <summary>
        /// Raised when a response reports WaitingCompletionTransaction. The handler picks
        /// ResolveWith and must leave a non-negative ActualAmount, because ActualAmount is
        /// validated after the handler returns even when the handler chooses DoNothing.
        /// </summary>
        public event EventHandler<WaitingCompletionEventArgs> ResolveWaitingCompletion;
        /// <summary>
        /// Gives the ECR the result of the completion command, whether success or failure. The
        /// handler sets ResolveWith to Confirm or Reject to have that completion transaction
        /// confirmed or rejected. Without a subscriber, the resolving stops after the completion is
        /// sent.
        /// </summary>
        public event EventHandler<ResolvedWaitingCompletionDetailsEventArgs> ResolvedWaitingCompletionDetails;
        /// <summary>
        /// Raised when a response reports WaitingVoiceAuthorisationCommand. Choosing
        /// ApproveTransactionAndRetry requires a non-blank ApprovalCode, or the choice is discarded
        /// and the original response is returned.
        /// </summary>
        public event EventHandler<WaitingVoiceAuthorisationEventArgs> ResolveWaitingVoiceAuthorisation;
        /// <summary>
        /// Carries the voice authorisation result back to the ECR. The handler's ResolveWith
        /// (Confirm or Reject) decides whether that transaction is confirmed or rejected before the
        /// retry.
        /// </summary>
        public event EventHandler<ResolvedWaitingVoiceAuthorisationDetailsEventArgs> ResolvedWaitingVoiceAuthorisationDetails;
        #endregion

        #region Variables
        /// <summary>
        /// Used as the source name of every log entry this class writes.
        /// </summary>
        private const string _name = "ePayInterface";
        internal const string LOGGER_NAME = _name;

        /// <summary>
        /// Null until the first SetUp, and replaced on every later SetUp. IsConnected and
        /// OpenConnection check it for null because they run without the IsSetUp guard.
        /// </summary>
        private ePayComm _comm = null;

        /// <summary>
        /// Settings from the last SetUp. The three resolvers read it for their permission flags,
        /// and the screen methods read it for VerboseLogging, so it must be set before any of them
        /// runs.
        /// </summary>
        private ePayInterfaceSettings _settings = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Becomes true only at the end of SetUp, after the connection exists and its events are
        /// wired. The public operations test it and throw a plain Exception while it is false.
        /// </summary>
        public bool IsSetUp { get; private set; }
        [Obsolete("Logging method changed. In order to have logging other then console, use constructor that takes IePayLogger reference.")]
        public ePayInterface() 
        { 
            _logger = new ePayConsoleLogger(); 
            // Forwards every Logger.Logging entry to this instance's logger. The handler is not
            // removed anywhere in this class, so each instance keeps receiving entries for as long
            // as Logger holds the subscription.
            Logger.Logging += Logger_Logging;
        }

        /// <summary>
        /// The given logger receives every log entry routed through Logger_Logging. It is stored as
        /// given, and each forwarded entry calls its OnLog.
        /// </summary>
        public ePayInterface(IePayLogger logger)
        { 
            _logger = logger;
            Logger.Logging += Logger_Logging;
        }

        private IePayLogger _logger;

        /// <summary>
        /// Passes the level, source name, message and exception through unchanged to the
        /// IePayLogger chosen in the constructor.
        /// </summary>
        void Logger_Logging(LogLevel l, string name, string message, Exception e)
        {
            _logger.OnLog(l, name, message, e);
        }
        #endregion


        #region SetUp

        /// <summary>
        /// May be called again to reconfigure. The old connection is detached and disposed before a
        /// new one is built. A null settings argument throws a NullReferenceException at the first
        /// log call, before any field changes.
        /// </summary>
        public void SetUp(ePayInterfaceSettings settings)
        {
            Logger.Info(_name, "Applying settings ... {0}", settings.ToString());
            // Stored before the connection is created, so the resolvers and screen methods see the
            // new flags as soon as IsSetUp is true.
            _settings = settings;

            // defensive programming, there is a bit of overkill for a production code
            if (_comm != null)
            {
                // The handlers are unsubscribed before Dispose, so the discarded connection can no
                // longer raise MessageReceived or CommTrace into this instance. Without this, each
                // SetUp would add another source of duplicate events.
                _comm.MessageReceived -= _comm_AsyncMessageReceived;
                _comm.CommTrace -= _comm_CommTrace;
                _comm.Dispose();
                _comm = null;
            }

            // Every connection parameter, including both timeouts, the HoldConnectionOpen flag and
            // the pre-connect callback, comes from the settings object. Changing any of them needs
            // another SetUp.
            _comm = new ePayComm(
                settings.IP, 
                settings.Port, 
                settings.Timeout, 
                settings.ConnectTimeout, 
                settings.HoldConnectionOpen, 
                settings.VerboseLogging, 
                settings.CommTrace,
                settings.PreConnectCallback
            );

            // Wired only after construction. Messages the connection receives before this point
            // are not dispatched here.
            _comm.MessageReceived += _comm_AsyncMessageReceived;
            _comm.CommTrace += _comm_CommTrace;

            Logger.Info(_name, "Configured and ready for work.");
            // Set last, so a call made while SetUp is still running still sees false unless an
            // earlier SetUp already succeeded.
            IsSetUp = true;
        }
        #endregion

        #region Asnyc Responses Handling

        /// <summary>
        /// Routes each unsolicited message by its runtime type. Info, card reader and pin pad
        /// messages go first to their own event, then to AsyncMessageReceived, then to the log.
        /// Confirm-amount requests are answered. Any other type goes to AsyncMessageReceived or the
        /// log. At most one destination receives a message.
        /// </summary>
        void _comm_AsyncMessageReceived(IePayAsnycMessage message)
        {
            // The `as` casts leave null for other types, so each block runs only for its own
            // message type.
            var infoMsg = message as ePayInfoMsg;
            if (infoMsg != null)
            {
                if (InfoMessageReceived != null)
                {
                    InfoMessageReceived(this, new InfoMessageEventArgs(infoMsg));
                }
                else if (AsyncMessageReceived != null)
                {
                    AsyncMessageReceived(this, new AsyncMessageEventArgs(message));
                }
                else
                {
                    Logger.Info(_name, "ePayInfoMsg received: {0}.", infoMsg);
                }

                // The early return keeps an info message from also falling through to the generic
                // handler at the end of the method.
                return;
            }

            var cardStatusMsg = message as ePayCardReaderStatusMsg;
            if (cardStatusMsg != null)
            {
                if (CardReaderStatusMessageReceived != null)
                {
                    CardReaderStatusMessageReceived(this, new CardReaderStatusEventArgs(cardStatusMsg));
                }
                else if (AsyncMessageReceived != null)
                {
                    AsyncMessageReceived(this, new AsyncMessageEventArgs(message));
                }
                else
                {
                    Logger.Info(_name, "ePayCRStatusMsg received: {0}.", cardStatusMsg);
                }

                return;
            }

            // Same three-way fallback as the info and card reader branches, for pin pad status.
            var pinPadStatusMsg = message as ePayPinPadStatusMsg;
            if (pinPadStatusMsg != null)
            {
                if (PinPadStatusMessageReceived != null)
                {
                    PinPadStatusMessageReceived(this, new PinPadStatusEventArgs(pinPadStatusMsg));
                }
                else if (AsyncMessageReceived != null)
                {
                    AsyncMessageReceived(this, new AsyncMessageEventArgs(message));
                }
                else
                {
                    Logger.Info(_name, "ePayPPStatusMsg received: {0}.", pinPadStatusMsg);
                }

                return;
            }

            // A confirm-amount request is never exposed through AsyncMessageReceived. The terminal
            // always gets an answer from RespondToConfirmAmountRequest, unless a handler sets
            // DontRespond.
            var confirmAmountMsg = message as ePayConfirmAmountReq;
            if (confirmAmountMsg != null)
            {
                RespondToConfirmAmountRequest(confirmAmountMsg);
                return;
            }

            // Reached only for types not matched above.
            if (AsyncMessageReceived != null)
            {
                AsyncMessageReceived(this, new AsyncMessageEventArgs(message));
            }
            else
            {
                Logger.Info(_name, "IePayAsnycMessage received: {0}.", message);
            }
        }
        #endregion

        #region Comm
        /// <summary>
        /// The TCP-level trace is passed through only when someone subscribes, so tracing costs
        /// nothing extra otherwise.
        /// </summary>
        private void _comm_CommTrace(object sender, CommTraceEventArgs e)
        {
            if (CommTrace != null)
            {
                CommTrace(this, e);
            }
        }


        #endregion

        #region Confirm Amount

        /// <summary>
        /// Asks the ECR through ConfirmAmount, then sends a ConfirmAmountRsp built from the args. A
        /// missing handler, a handler exception or a negative ConfirmedAmount all end in
        /// CancelTransaction = true. DontRespond ends the method without sending anything.
        /// </summary>
        private void RespondToConfirmAmountRequest(ePayConfirmAmountReq req)
        {
            var eventArgs = new ConfirmAmountEventArgs();
            // The request is attached so the handler can read what the terminal asked for.
            eventArgs.Request = req;

            // With no subscriber, the response goes out with CancelTransaction set. The other
            // fields keep whatever values the new ConfirmAmountEventArgs starts with.
            if (ConfirmAmount == null)
            {
                Logger.Error(_name, "ePayConfirmAmountReq received but nobody is listening. Forcing transaction cancel. Request: {0}.", req);
                eventArgs.CancelTransaction = true;
            }
            else
            {
                try
                {
                    ConfirmAmount(this, eventArgs);
                    // When the handler sets DontRespond, nothing is sent from here. Answering the
                    // terminal is then left to the ECR.
                    if (eventArgs.DontRespond == true)
                    {
                        Logger.Warning(_name, "ECR decided not to respond to POS.");
                        return;
                    }

                    // A negative amount throws here and is caught below. For example,
                    // ConfirmedAmount -5 gives a response with CancelTransaction true that still
                    // carries Amount -5.
                    ValidateAmount(eventArgs.ConfirmedAmount);
                }
                catch (Exception ex)
                {
                    // A handler exception is logged and turned into a cancel. The amount-response
                    // step below still runs.
                    Logger.Error(_name, "Exception occurred while ECR was preparing amount response. Forcing transaction cancel.", ex);
                    eventArgs.CancelTransaction = true;
                }
            }

            // The timer starts only around building and sending the response, so the time spent in
            // the ECR handler is not in the trace entry.
            var sw = new Stopwatch();
            try
            {
                sw.Start();
                // TerminalName in the response is copied from the request's TerminalId. The
                // remaining fields come straight from the event args the handler filled.
                var rsp = new ConfirmAmountRsp()
                {
                    TerminalName = req.TerminalId,
                    Amount = eventArgs.ConfirmedAmount,
                    CancelTransaction = eventArgs.CancelTransaction,
                    CustomData = eventArgs.CustomDataDictionary,
                    AcquirerTid = eventArgs.AcquirerTid
                };

                // A failed send throws out of this method and out of _comm_AsyncMessageReceived to
                // whatever raised MessageReceived. The finally block still logs the timing.
                if (_comm.Send(rsp) == false)
                {
                    throw new Exception("Failed to send amount confirm response to ePay.");
                }
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.RespondToConfirmAmountRequest took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        #endregion

        #region Check State

        /// <summary>
        /// Kept for older callers. It uses CheckStateReq and returns the older
        /// ePayCheckStateResponse. CheckTerminalState is the replacement.
        /// </summary>
        [Obsolete("Use new CheckTerminalState")]
        public ePayCheckStateResponse CheckState(string terminalName)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            // A null, empty or whitespace name throws ArgumentNullException before any request is
            // built or timed.
            ValidateTerminalName(terminalName);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new CheckStateReq()
                {
                    TerminalName = terminalName
                };
                IePayResponse rsp;
                // A null timeout is passed, which leaves the wait to ePayComm. Only a few methods
                // in this class pass an explicit value.
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    // A send failure returns without calling Resolve. The failure result carries
                    // the forced-close flag so the caller can tell an ECR-initiated disconnect
                    // from a read failure.
                    return ePayCheckStateResponse.CommunicationFailure(_forceCloseSocket);
                }

                var trRsp = new ePayTransactionResponse(rsp);
                // Resolve may replace the response with the result of a retried request.
                // ActualResponse of whatever it returns is wrapped again, so the caller receives
                // the final result.
                return new ePayCheckStateResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.CheckState took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Same flow as CheckState, but with TerminalCheckStateReq. ePayCheckTerminalStateResponse
        /// serves both as the Resolve input and as the returned type.
        /// </summary>
        public ePayCheckTerminalStateResponse CheckTerminalState(string terminalName)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new TerminalCheckStateReq() { TerminalName = terminalName };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    return ePayCheckTerminalStateResponse.CommunicationFailure(_forceCloseSocket);
                }

                // The raw response is wrapped first, so Resolve can read HasErrorOccured and
                // ErrorMessage from it. Only the wrapper's ActualResponse goes into the returned
                // object.
                var trRsp = new ePayCheckTerminalStateResponse(rsp);
                return new ePayCheckTerminalStateResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.CheckTerminalState took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        #endregion

        #region Get Last Transaction Details
        /// <summary>
        /// Shared by GetTransactionDetails and GetLastTransactionDetails. A null invoiceNumber goes
        /// into the request unchanged and selects the last-transaction form. The wait is fixed at
        /// 30000 ms, and the response does not go through Resolve.
        /// </summary>
        private ePayGetTransactionDetailsResponse GetTransactionDetails_Internal(string terminalName, int? invoiceNumber)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new GetTransactionDetailsReq()
                {
                    TerminalName = terminalName,
                    InvoiceNumber = invoiceNumber
                };

                IePayResponse rsp;
                // Uses an explicit 30000 ms wait instead of null, unlike the transaction methods.
                if (_comm.SendAndReceive(rq, out rsp, 30000) == false)
                {
                    return ePayGetTransactionDetailsResponse.CommunicationFailure(_forceCloseSocket);
                }
                return new ePayGetTransactionDetailsResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.GetTransactionDetail took {0} ms.", sw.ElapsedMilliseconds);
            }

        }

        /// <summary>
        /// The int is widened to int?, so a value is always set. The number is not range-checked
        /// here.
        /// </summary>
        public ePayGetTransactionDetailsResponse GetTransactionDetails(string terminalName, int invoiceNumber)
        {
            return GetTransactionDetails_Internal(terminalName, invoiceNumber);
        }

        /// <summary>
        /// Passing null as the invoice number is what separates this from GetTransactionDetails.
        /// </summary>
        public ePayGetTransactionDetailsResponse GetLastTransactionDetails(string terminalName)
        {
            return GetTransactionDetails_Internal(terminalName, null);
        }
        #endregion

        #region Authenticate ECR
        /// <summary>
        /// authToken goes into ePayAuthenticateECRRequest without any check. The reply passes
        /// through Resolve like a transaction, so a pending confirm, completion or voice
        /// authorisation can be settled here too.
        /// </summary>
        public ePayAuthenticateECRResponse AuthenticateECR(string terminalName, string authToken)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new ePayAuthenticateECRRequest()
                {
                    TerminalName = terminalName,
                    AuthToken = authToken
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    return ePayAuthenticateECRResponse.CommunicationFailure(_forceCloseSocket);
                }

                var trRsp = new ePayAuthenticateECRResponse(rsp);
                return new ePayAuthenticateECRResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.AuthorizeECR took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Reprint Last Slip

        /// <summary>
        /// Printing may take a while, so the wait is 120000 ms. The request carries no
        /// InvoiceNumber, which distinguishes it from ReprintSlip.
        /// </summary>
        public ePayPrintResponse ReprintLastSlip(string terminalName)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            const int reprintTimeout = 120000; // 2 min
            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new TerminalReprintSlipReq()
                {
                    TerminalName = terminalName
                };

                IePayResponse rsp;
                // The response is wrapped directly and not passed through Resolve.
                if (_comm.SendAndReceive(rq, out rsp, reprintTimeout) == false)
                {
                    return ePayPrintResponse.CommunicationFailure(_forceCloseSocket);
                }

                return new ePayPrintResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.ReprintLastSlip took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Reprint Slip

        /// <summary>
        /// Uses the same TerminalReprintSlipReq as ReprintLastSlip, with InvoiceNumber set.
        /// Negative numbers are rejected beforehand by ValidateInvoiceNumber, and 0 is allowed.
        /// </summary>
        public ePayPrintResponse ReprintSlip(string terminalName, int invoiceNumber)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateInvoiceNumber(invoiceNumber);

            const int reprintTimeout = 120000; // 2 min
            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new TerminalReprintSlipReq()
                {
                    TerminalName = terminalName,
                    InvoiceNumber = invoiceNumber
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, reprintTimeout) == false)
                {
                    return ePayPrintResponse.CommunicationFailure(_forceCloseSocket);

                }
                return new ePayPrintResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.ReprintSlip took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion
        #region Print Ticket

        /// <summary>
        /// The JSON ticket text is sent as given, with no parsing or escaping here. The wait is
        /// 60000 ms.
        /// </summary>
        public ePayPrintResponse PrintCustomTicket(string terminalName, string json)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            const int reprintTimeout = 60000; // 1 min
            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new TerminalPrintTicketReq()
                {
                    TerminalName = terminalName,
                    Json = json
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, reprintTimeout) == false)
                {
                    return ePayPrintResponse.CommunicationFailure(_forceCloseSocket);
                }

                return new ePayPrintResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PrintTicket took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Sale With Cashback
        /// <summary>
        /// Terminal name, amount and customEcrPayload are checked before the request is built. The
        /// payload must not contain '|'. cashbackAmount and the optional strings go into
        /// SaleWithCashbackReq as passed, with null meaning not set.
        /// </summary>
        public ePayTransactionResponse PerformSaleWithCashback(string terminalName, int amount, int cashbackAmount, string terminalLanguage = null, string installments = null, string customEcrPayload = null, string restrictions = null, string gracePeriod = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            // An amount of 0 passes, because ValidateAmount rejects only negative values.
            ValidateAmount(amount);

            ValidateCustomEcrPayload(customEcrPayload);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new SaleWithCashbackReq()
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    CashbackAmount = cashbackAmount,
                    TerminalLanguage = terminalLanguage,
                    Installments = installments,
                    Restrictions = restrictions,
                    CustomEcrPayload = customEcrPayload,
                    GracePeriod = gracePeriod,
                    CustomEcrRequestData = customEcrRequestData

                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    // A transport failure returns an ePayTransactionResponse holding ePayErrorMsg
                    // -3 or -1, and Resolve is skipped because there is no terminal reply to
                    // inspect.
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                // Resolve runs its three resolvers in order on this response. The returned wrapper
                // holds the final reply, which may come from the retried SaleWithCashbackReq.
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformSale took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Sale
        /// <summary>
        /// Same flow as PerformSaleWithCashback, without the cashback field and with an optional
        /// tip string. customEcrPayload is checked for '|' before anything is sent.
        /// </summary>
        public ePayTransactionResponse PerformSale(string terminalName, int amount, string terminalLanguage = null, string installments = null, string customEcrPayload = null, string restrictions = null, string gracePeriod = null, string tip = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);
            ValidateCustomEcrPayload(customEcrPayload);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new SaleReq()
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    TerminalLanguage = terminalLanguage,
                    Installments = installments,
                    Restrictions = restrictions,
                    CustomEcrPayload = customEcrPayload,
                    GracePeriod = gracePeriod,
                    Tip = tip,
                    CustomEcrRequestData = customEcrRequestData
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                // The whole retry chain in Resolve runs synchronously inside this call, including
                // any ECR event handlers it raises, so the call can take much longer than a single
                // round trip.
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformSale took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region ZalnoDex preauth

        /// <summary>
        /// Builds a ZalnoDexPreAuthorizeReq. pan and terminalLanguage are passed through unchecked,
        /// and terminalLanguage has no default, so callers must pass it explicitly.
        /// </summary>
        public ePayTransactionResponse PerformZalnoDexPreauth(string terminalName, int amount, string pan, string terminalLanguage)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new ZalnoDexPreAuthorizeReq()
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    Pan = pan,
                    TerminalLanguage = terminalLanguage
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                // Like the other transaction methods, a pending state reported by the terminal can
                // be resolved and the request retried.
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.GetZalnoDexPinBlock took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region RBICA
        /// <summary>
        /// Amount and terminal name are checked. customEcrPayload goes into RbicaReq without the
        /// '|' check that the sale methods apply.
        /// </summary>
        public ePayTransactionResponse PerformRbica(string terminalName, int amount, string terminalLanguage = null, string customEcrPayload = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new RbicaReq()
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload,
                    CustomEcrRequestData = customEcrRequestData
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformSale took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region RBICA Inquiry
        /// <summary>
        /// An inquiry carries no amount, so only the terminal name is validated before building
        /// RbicaInquiryReq.
        /// </summary>
        public ePayTransactionResponse PerformRbicaInquiry(string terminalName, string terminalLanguage = null, string customEcrPayload = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new RbicaInquiryReq()
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload,
                    CustomEcrRequestData = customEcrRequestData
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformRbicaInquiry took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Balance Inquiry
        /// <summary>
        /// Same shape as PerformRbicaInquiry, but with BalanceInquiryReq. The reply goes through
        /// Resolve, so a pending transaction found during the inquiry can be resolved before the
        /// inquiry is retried.
        /// </summary>
        public ePayTransactionResponse PerformBalanceInquiry(string terminalName, string terminalLanguage = null, string customEcrPayload = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new BalanceInquiryReq()
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload,
                    CustomEcrRequestData = customEcrRequestData
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformBalanceInquiry took {0} ms.", sw.ElapsedMilliseconds);
            }

        }
        #endregion

        #region Refund
        /// <summary>
        /// originalRRN is copied into OriginalReferenceNumber and may be null. Only amount and
        /// terminal name are validated.
        /// </summary>
        public ePayTransactionResponse PerformRefund(string terminalName, int amount, string terminalLanguage = null, string originalRRN = null, string customEcrPayload = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new RefundReq()
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    TerminalLanguage = terminalLanguage,
                    OriginalReferenceNumber = originalRRN,
                    CustomEcrPayload = customEcrPayload,
                    CustomEcrRequestData = customEcrRequestData
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformRefund took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Pre-Authorize
        /// <summary>
        /// Builds a PreAuthorizeReq with restrictions and grace period. A later
        /// PerformPreAuthorizationCompletion refers to it by invoice number.
        /// </summary>
        public ePayTransactionResponse PerformPreAuthorization(string terminalName, int amount, string terminalLanguage = null, string customEcrPayload = null, string restrictions = null, string gracePeriod = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new PreAuthorizeReq()
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    TerminalLanguage = terminalLanguage,
                    Restrictions = restrictions,
                    CustomEcrPayload = customEcrPayload,
                    GracePeriod = gracePeriod,
                    CustomEcrRequestData = customEcrRequestData
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformPreAuthorization took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Completion
        /// <summary>
        /// accept chooses between completing and rejecting the pre-authorisation. authorizedAmount
        /// fills OriginalAmount and actualAmount fills ActualAmount. Both must be non-negative.
        /// ResolveWaitingCompletionCommand builds the same CompletionReq when it settles a pending
        /// completion.
        /// </summary>
        public ePayTransactionResponse PerformPreAuthorizationCompletion(string terminalName, bool accept, int invoiceNumber, int authorizedAmount, int actualAmount, string terminalLangugage = null, string customEcrPayload = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(authorizedAmount);
            ValidateAmount(actualAmount);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new CompletionReq()
                {
                    TerminalName = terminalName,
                    Accept = accept,
                    InvoiceNumber = invoiceNumber,
                    OriginalAmount = authorizedAmount,
                    ActualAmount = actualAmount,
                    TerminalLanguage = terminalLangugage,
                    CustomEcrPayload = customEcrPayload,
                    CustomEcrRequestData = customEcrRequestData
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformPreAuthorizationCompletion took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// CTCompletionReq identifies the pre-authorisation by originalRRN, not by an invoice
        /// number. finalAmount is the only amount checked.
        /// </summary>
        public ePayTransactionResponse PerformCrossTerminalCompletion(string terminalName, int finalAmount, string originalRRN, string terminalLangugage = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(finalAmount);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new CTCompletionReq()
                {
                    TerminalName = terminalName,
                    FinalAmount = finalAmount,                    
                    TerminalLanguage = terminalLangugage,
                    OriginalReferenceNumber = originalRRN
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformCrossTerminalCompletion took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Void
        /// <summary>
        /// Carries both the authorised and the actual amount, each checked for being non-negative,
        /// together with the invoice number of the transaction to void.
        /// </summary>
        public ePayTransactionResponse PerformVoid(string terminalName, int invoiceNumber, int authorizedAmount, int actualAmount, string terminalLanguage = null, string customEcrPayload = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(authorizedAmount);
            ValidateAmount(actualAmount);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new VoidReq()
                {
                    TerminalName = terminalName,
                    InvoiceNumber = invoiceNumber,
                    OriginalAmount = authorizedAmount,
                    ActualAmount = actualAmount,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload,
                    CustomEcrRequestData = customEcrRequestData
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformVoid took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Direct Payment

        /// <summary>
        /// acquirerId is passed unchecked. The reply goes through Resolve like other payments.
        /// </summary>
        public ePayTransactionResponse PerformDirectPayment(string terminalName, string acquirerId, int amount, string terminalLanguage = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new DirectPaymentReq()
                {
                    TerminalName = terminalName,
                    Amount = amount,
                    AcquirerId = acquirerId,
                    TerminalLanguage = terminalLanguage
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformDirectPayment took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// The reply is not resolved. On a send failure, false is passed to CommunicationFailure in
        /// place of _forceCloseSocket, so this result does not reflect a forced close.
        /// </summary>
        public ePayDirectPaymentInquiryResponse PerformDirectPaymentInquiry(string terminalName, string dpUuid)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new DirectPaymentInquiryReq()
                {
                    TerminalName = terminalName,
                    DirectPaymentUUID = dpUuid,
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return ePayDirectPaymentInquiryResponse.CommunicationFailure(false);
                }

                return new ePayDirectPaymentInquiryResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformDirectPaymentInquiry took {0} ms.", sw.ElapsedMilliseconds);
            }

        }
        #endregion

        #region Mok Account Query
        /// <summary>
        /// Only the terminal name is sent. As in PerformDirectPaymentInquiry, a send failure is
        /// reported with false in place of the forced-close flag.
        /// </summary>
        public ePayMokAccountQueryResponse PerformMokAccountQuery(string terminalName)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new MokAccountQueryReq()
                {
                    TerminalName = terminalName,
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return ePayMokAccountQueryResponse.CommunicationFailure(false);
                }

                return new ePayMokAccountQueryResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.MokAccountQuery took {0} ms.", sw.ElapsedMilliseconds);
            }

        }
        #endregion

        #region Comm failure response
        /// <summary>
        /// Builds a synthetic decoded message for SendAndReceiveRaw. The parameter shadows the
        /// _forceCloseSocket property, so the value passed by the caller is used. For example,
        /// terminalName "T1" with a forced close yields "002|T1|-3|", and SendAndReceiveRaw's empty
        /// name yields "002||-1|" or "002||-3|".
        /// </summary>
        private IePayResponse CommsFailure(string terminalName, bool _forceCloseSocket)
        {
            // -1 = failed to read 
            // -2 = disconnected by peer
            // -3 = forced disconnect by ECR 
            var sCode = _forceCloseSocket ? "-3" : "-1";
            var cmd = $"002|{terminalName}|{sCode}|";
            // Goes through Factory.Decode, so the result is the same kind of IePayResponse a real
            // reply text would produce.
            return Factory.Decode(cmd);            
        }
        #endregion

        #region Confirm Transaction
        /// <summary>
        /// Sends TrConfirmReq with Confirm = true for one invoice. The response is wrapped directly
        /// and never resolved, which keeps it from starting another resolve cycle.
        /// </summary>
        public ePayTransactionConfirmResponse ConfirmTransaction(string terminalName, int invoiceNumber)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateInvoiceNumber(invoiceNumber);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new TrConfirmReq()
                {
                    TerminalName = terminalName,
                    InvoiceNumber = invoiceNumber,
                    Confirm = true
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return ePayTransactionConfirmResponse.CommunicationFailure(_forceCloseSocket);
                }

                return new ePayTransactionConfirmResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.ConfirmTransaction took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Reject Transaction
        /// <summary>
        /// Uses the same TrConfirmReq as ConfirmTransaction, with Confirm = false, and wraps the
        /// reply in the reject response type.
        /// </summary>
        public ePayTransactionRejectResponse RejectTransaction(string terminalName, int invoiceNumber)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateInvoiceNumber(invoiceNumber);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new TrConfirmReq()
                {
                    TerminalName = terminalName,
                    InvoiceNumber = invoiceNumber,
                    Confirm = false
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return ePayTransactionRejectResponse.CommunicationFailure(_forceCloseSocket);
                }

                return new ePayTransactionRejectResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.RejectTransaction took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Voice Authorisation
        /// <summary>
        /// approvalCode is required only when approved is true. A declined authorisation may pass
        /// null. The reply goes through Resolve, so any further pending state is handled.
        /// </summary>
        public ePayTransactionResponse VoiceAuthorisation(string terminalName, int invoiceNumber, bool approved, string approvalCode)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            // A null, empty or whitespace approval code throws ArgumentNullException only in the
            // approved case.
            if (approved)
            {
                ValidateApprovalCode(approvalCode);
            }

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new VoiceAuthReq()
                {
                    TerminalName = terminalName,
                    InvoiceNumber = invoiceNumber,
                    ApprovalCode = approvalCode,
                    Approved = approved
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.VoiceAuthorisation took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Card State
        /// <summary>
        /// One query with no timing trace. The wait methods below also use it for polling. A send
        /// failure, a reply that is not ePayCRStateRsp, or any Response other than 6 or 7 gives
        /// Unknown.
        /// </summary>
        public CardState GetCardState(string terminalName)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            var rq = new CRStateReq()
            {
                TerminalName = terminalName
            };

            IePayResponse rsp;
            if (_comm.SendAndReceive(rq, out rsp, null) == false)
            {
                return CardState.Unknown;
            }

            var crRsp = rsp as ePayCRStateRsp;

            if (crRsp == null)
            {
                return CardState.Unknown;
            }

            // Response 6 maps to NotInserted and 7 to Inserted. The same mapping appears in both
            // wait methods.
            if (crRsp.Response == 6)
            {
                return CardState.NotInserted;
            }
            else if (crRsp.Response == 7)
            {
                return CardState.Inserted;
            }
            else
            {
                return CardState.Unknown;
            }
        }
        #endregion

        #region Wait For Card To Be Removed
        /// <summary>
        /// Asks the terminal to wait for removal itself. If the terminal answers with an
        /// InvalidRequestType error, the method falls back to polling GetCardState once a second
        /// until timeout milliseconds have passed since the call began.
        /// </summary>
        public CardState WaitForCardToBeRemoved(string terminalName, int timeout, int? beepAfter = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            // The stopwatch starts before the request, so the time spent on a rejected wait
            // request counts against the polling budget.
            var sw = new Stopwatch();
            sw.Start();
            var rq = new CRWaitForStatusReq()
            {
                TerminalName = terminalName,
                Timeout = timeout,
                BeepAfter = beepAfter,
                WaitForCardRemoved = true
            };

            IePayResponse rsp;
            // The connection waits 20000 ms longer than the terminal's own timeout. For example,
            // timeout 15000 gives 35000.
            if (_comm.SendAndReceive(rq, out rsp, timeout + 20000) == false)
            {
                return CardState.Unknown;
            }

            var crRsp = rsp as ePayCRStateRsp;

            if (crRsp != null)
            {
                if (crRsp.Response == 6)
                {
                    return CardState.NotInserted;
                }
                else if (crRsp.Response == 7)
                {
                    return CardState.Inserted;
                }
                else
                {
                    return CardState.Unknown;
                }
            }
            else
            {
                // An ePayErrorMsg is the only non-state reply that can lead to polling. Any other
                // reply type gives Unknown at once.
                var errorRsp = rsp as ePayErrorMsg;
                if (errorRsp == null)
                {
                    return CardState.Unknown;
                }

                // Only InvalidRequestType is treated as the cue to poll. Every other error reason
                // returns Unknown.
                if (errorRsp.Reason != ePayErrorMsg.ErrorReason.InvalidRequestType)
                {
                    return CardState.Unknown;
                }

                // Each pass makes one GetCardState request. NotInserted and Unknown end the loop
                // immediately. Inserted sleeps 1000 ms and checks again. For example, with timeout
                // 5000 and a card left in, about five polls run. The last sleep can overshoot the
                // timeout by up to a second.
                while (sw.ElapsedMilliseconds < timeout)
                {
                    var state = GetCardState(terminalName);
                    switch (state)
                    {
                        case CardState.Inserted:
                            Thread.Sleep(1000);
                            break;
                        default:
                            return state;
                    }
                }

                // Reached only when the budget ran out while every poll still saw the card, so
                // Inserted is the last observed state.
                return CardState.Inserted;
            }
        }
        #endregion

        #region Wait For Card To Be Inserted
        /// <summary>
        /// Mirror of WaitForCardToBeRemoved. It sends WaitForCardRemoved = false and, when falling
        /// back, polls while the card is NotInserted.
        /// </summary>
        public CardState WaitForCardToBeInserted(string terminalName, int timeout, int? beepAfter = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            var sw = new Stopwatch();
            sw.Start();
            var rq = new CRWaitForStatusReq()
            {
                TerminalName = terminalName,
                Timeout = timeout,
                BeepAfter = beepAfter,
                WaitForCardRemoved = false
            };

            IePayResponse rsp;
            // Same 20000 ms margin over the terminal timeout as the removal wait.
            if (_comm.SendAndReceive(rq, out rsp, timeout + 20000) == false)
            {
                return CardState.Unknown;
            }

            var crRsp = rsp as ePayCRStateRsp;

            if (crRsp != null)
            {
                if (crRsp.Response == 6)
                {
                    return CardState.NotInserted;
                }
                else if (crRsp.Response == 7)
                {
                    return CardState.Inserted;
                }
                else
                {
                    return CardState.Unknown;
                }
            }
            else
            {
                var errorRsp = rsp as ePayErrorMsg;
                if (errorRsp == null)
                {
                    return CardState.Unknown;
                }

                if (errorRsp.Reason != ePayErrorMsg.ErrorReason.InvalidRequestType)
                {
                    return CardState.Unknown;
                }

                // Here NotInserted keeps polling, while Inserted and Unknown return at once.
                while (sw.ElapsedMilliseconds < timeout)
                {
                    var state = GetCardState(terminalName);
                    switch (state)
                    {
                        case CardState.NotInserted:
                            Thread.Sleep(1000);
                            break;
                        case CardState.Inserted:
                        case CardState.Unknown:
                        default:
                            return state;
                    }
                }

                // Returned when the budget expires with the card never seen inserted.
                return CardState.NotInserted;
            }
        }
        #endregion

        #region Show Screens

        /// <summary>
        /// Synchronous path used by ShowScreen and ShowIdleScreen. It serialises the definition
        /// with ToJson, sends it as a ScreenReq under the given command id, and wraps the reply or
        /// a -3/-1 failure in ePayScreenResponse. With VerboseLogging, the definition and the
        /// result are logged.
        /// </summary>
        private ePayScreenResponse ShowGenericScreen(string terminalName, ScreenDefinition def, string commandId, bool isIdleScreen = false)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            var rq = new ScreenReq()
            {
                TerminalName = terminalName,
                CommandId = commandId,
                Json = def.ToJson(),
                IsIdle = isIdleScreen,
            };

            if (_settings.VerboseLogging == true)
            {
                Logger.Debug(_name, "Sending to screen:{0}{1}", Environment.NewLine, def.Dump());
            }

            IePayResponse rsp;
            ePayScreenResponse ret;
            // Without a definition timeout, -1 is passed to the connection. Otherwise the
            // connection waits 10000 ms longer than the screen. For example, Timeout 30000 gives
            // 40000.
            if (_comm.SendAndReceive(rq, out rsp, def.Timeout == null ? -1 : def.Timeout + 10000) == false)
            {
                ret = screen_ProperCommsFailure();
            }
            else
            {                
                ret = new ePayScreenResponse(rsp);
            }

            if (_settings.VerboseLogging == true)
            {
                Logger.Debug(_name, "Sending to screen finished with: {0}", ret.ToString());
            }

            return ret;
        }
        
        /// <summary>
        /// Same request as ShowGenericScreen, but sent with SendAndRegisterAsync. The method
        /// returns at once and the result arrives through asyncCb. A null callback is rejected
        /// before anything is sent.
        /// </summary>
        private void ShowGenericScreenAsnyc(string terminalName, ScreenDefinition def, string commandId, Action<ePayScreenResponse> asyncCb, bool isIdleScreen = false)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            if (asyncCb == null)
            {
                throw new ArgumentNullException(nameof(asyncCb));
            }


            var rq = new ScreenReq()
            {
                TerminalName = terminalName,
                CommandId = commandId,
                Json = def.ToJson(),
                IsIdle = isIdleScreen
            };

            if (_settings.VerboseLogging == true)
            {
                Logger.Debug(_name, "Sending to screen:{0}{1}", Environment.NewLine, def.Dump());
            }


            // The lambda runs when the connection delivers a reply. A null reply is reported to
            // asyncCb as a -3/-1 failure response, so the callback is invoked in both cases.
            _comm.SendAndRegisterAsync(rq, x =>
            {
                ePayScreenResponse ret;
                if (x == null)
                {
                    ret = screen_ProperCommsFailure();
                }
                else
                {
                    ret = new ePayScreenResponse(x);
                }

                if (_settings.VerboseLogging == true)
                {
                    Logger.Debug(_name, "Sending to screen finished with: {0}", ret.ToString());
                }
                
                asyncCb(ret);
            }, null);
        }

        /// <summary>
        /// Picks the command id from the runtime type of def: custom 090, designed 091, input 092,
        /// menu 093. Any other type, including null, returns ePayScreenResponse.InvalidCommand
        /// without sending and without the IsSetUp check.
        /// </summary>
        public ePayScreenResponse ShowScreen(string terminalName, ScreenDefinition def, bool isIdleScreen = false)
        {
            if (def is CustomScreenDefinition)
            {
                return ShowGenericScreen(terminalName, def, "090", isIdleScreen);
            }
            else if (def is DesignedScreenDefinition)
            {
                return ShowGenericScreen(terminalName, def, "091", isIdleScreen);
            }
            else if (def is InputScreenDefinition)
            {
                return ShowGenericScreen(terminalName, def, "092", isIdleScreen);
            }
            else if (def is MenuScreenDefinition)
            {
                return ShowGenericScreen(terminalName, def, "093", isIdleScreen);
            }
            else
            {
                return ePayScreenResponse.InvalidCommand;
            }
        }

        /// <summary>
        /// Sends caller-supplied JSON under a caller-supplied command id with no validation of
        /// either. The timeout rule matches ShowGenericScreen: null gives -1, otherwise 10000 ms
        /// are added. Only the result is logged, not the content.
        /// </summary>
        public ePayScreenResponse ShowScreen(string commandId, string terminalName, string screenJson, int? timeout = null, bool isIdleScreen = false)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            var rq = new ScreenReq()
            {
                TerminalName = terminalName,
                CommandId = commandId,
                Json = screenJson,
                IsIdle = isIdleScreen
            };

            IePayResponse rsp;
            ePayScreenResponse ret;
            if (_comm.SendAndReceive(rq, out rsp, timeout == null ? -1 : timeout + 10000) == false)
            {
                ret = screen_ProperCommsFailure();
            }
            else
            {
                ret = new ePayScreenResponse(rsp);
            }

            if (_settings.VerboseLogging == true)
            {
                Logger.Debug(_name, "Sending to screen finished with: {0}", ret.ToString());
            }

            return ret;
        }

        /// <summary>
        /// Uses the same type-to-command-id mapping as ShowScreen. Unlike ShowScreen, an
        /// unsupported or null definition throws ArgumentException instead of returning
        /// InvalidCommand.
        /// </summary>
        public void ShowScreenAsync(string terminalName, ScreenDefinition def, Action<ePayScreenResponse> asnycCb, bool isIdleScreen = false)
        {
            if (def is CustomScreenDefinition)
            {
                ShowGenericScreenAsnyc(terminalName, def, "090", asnycCb, isIdleScreen);
            }
            else if (def is DesignedScreenDefinition)
            {
                ShowGenericScreenAsnyc(terminalName, def, "091", asnycCb, isIdleScreen);
            }
            else if (def is InputScreenDefinition)
            {
                ShowGenericScreenAsnyc(terminalName, def, "092", asnycCb, isIdleScreen);
            }
            else if (def is MenuScreenDefinition)
            {
                ShowGenericScreenAsnyc(terminalName, def, "093", asnycCb, isIdleScreen);
            }
            else
            {
                throw new ArgumentException("Screen definition not supported.");
            }
        }

        /// <summary>
        /// Raw-JSON counterpart of the async definition overload. The result always reaches
        /// asyncCb, as a failure response when the connection returns null.
        /// </summary>
        public void ShowScreenAsync(string commandId, string terminalName, string screenJson, Action<ePayScreenResponse> asyncCb, bool isIdleScreen = false)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            if (asyncCb == null)
            {
                throw new ArgumentNullException(nameof(asyncCb));
            }


            var rq = new ScreenReq()
            {
                TerminalName = terminalName,
                CommandId = commandId,
                Json = screenJson,
                IsIdle = isIdleScreen
            };

            _comm.SendAndRegisterAsync(rq, x =>
            {
                ePayScreenResponse ret;
                if (x == null)
                {
                    ret = screen_ProperCommsFailure();
                }
                else
                {
                    ret = new ePayScreenResponse(x);
                }

                if (_settings.VerboseLogging == true)
                {
                    Logger.Debug(_name, "Sending to screen finished with: {0}", ret.ToString());
                }

                asyncCb(ret);
            }, null);
        }

        /// <summary>
        /// The parameter type limits callers to custom definitions, which ShowScreen then sends as
        /// 090.
        /// </summary>
        public ePayScreenResponse ShowCustomScreen(string terminalName, CustomScreenDefinition def, bool isIdleScreen = false)
        {
            return ShowScreen(terminalName, def, isIdleScreen);
        }

        /// <summary>
        /// Skips ShowScreen and forces command 090 with isIdleScreen true, so the idle flag cannot
        /// be turned off through this method.
        /// </summary>
        public ePayScreenResponse ShowIdleScreen(string terminalName, CustomScreenDefinition def)
        {
            return ShowGenericScreen(terminalName, def, "090", true);
        }

        public ePayScreenResponse ShowDesignedScreen(string terminalName, DesignedScreenDefinition def, bool isIdleScreen = false)
        {
            return ShowScreen(terminalName, def, isIdleScreen);
        }

        public ePayScreenResponse ShowInputScreen(string terminalName, InputScreenDefinition def, bool isIdleScreen = false)
        {
            return ShowScreen(terminalName, def, isIdleScreen);
        }

        public ePayScreenResponse ShowMenuScreen(string terminalName, MenuScreenDefinition def, bool isIdleScreen = false)
        {
            return ShowScreen(terminalName, def, isIdleScreen);
        }
        #endregion

        #region Actions
        /// <summary>
        /// Runs the confirm, completion and voice-authorisation resolvers in that fixed order. Each
        /// takes the previous one's result. A retry that comes back reporting a later kind of
        /// pending state can still be handled in the same call, but a retry that reports an earlier
        /// kind is returned unresolved.
        /// </summary>
        private ePayResponseBaseEx Resolve(ePayResponseBaseEx trRsp, IePayRequest rq)
        { 
            trRsp = ResolveWaitingConfirmCommand(trRsp, rq);
            trRsp = ResolveWaitingCompletionCommand(trRsp, rq);
            trRsp = ResolveWaitingVoiceAuthorisationCommand(trRsp, rq);

            return trRsp;
        }

        #region Waiting Confirm Command
        /// <summary>
        /// Handles a response whose error reason is WaitingConfirmCommand. The steps are: check
        /// settings and data, ask the ECR through ResolveWaitingConfirm, send TrConfirmReq, report
        /// through ResolvedWaitingConfirmDetails, wait 500 ms and resend the original request. Any
        /// failure along the way returns the response it was given.
        /// </summary>
        private ePayResponseBaseEx ResolveWaitingConfirmCommand(ePayResponseBaseEx transactionResponse, IePayRequest originalRequest)
        {
            // Responses without an error, or with a different reason, pass through untouched. The
            // later resolvers depend on this.
            if (transactionResponse.HasErrorOccured == false || transactionResponse.ErrorMessage.Reason != ePayErrorMsg.ErrorReason.WaitingConfirmCommand)
            {
                return transactionResponse;
            }

            // ResolveWaitingConfirmation must be enabled in the settings. Otherwise the pending
            // state is only logged at debug level.
            if (_settings.ResolveWaitingConfirmation == false)
            {
                Logger.Debug(_name, "Waiting confirm detected, but resolving is not allowed.");
                return transactionResponse;
            }
            // When AllowResolvingDuringTransaction is off, only requests implementing
            // ICheckStateReq may resolve. Any other request returns the original response.
            if (_settings.AllowResolvingDuringTransaction == false && (originalRequest is ICheckStateReq) == false)
            {
                Logger.Debug(_name, "Waiting confirm detected, but resolving during transaction is not allowed.");
                return transactionResponse;
            }

            // The invoice number to confirm comes from ConfirmData, so nothing can be sent without
            // it.
            if (transactionResponse.ErrorMessage.ConfirmData == null)
            {
                Logger.Warning(_name, "ePay is waiting confirm command, but data required for confirm is not specified. Can not resolve. Returning original response.");
                return transactionResponse;
            }

            Logger.Warning(_name, "ePay is waiting confirm command for invoice number {0}. Asking ECR what to do with this.", transactionResponse.ErrorMessage.ConfirmData.InvoiceNumber);

            if (ResolveWaitingConfirm == null)
            {
                Logger.Info(_name, "Nobody is listening to WaitingConfirmCommandReceived. Returning original response.");
                return transactionResponse;
            }

            // Carries the terminal, the pending invoice number and the unfinished transaction
            // detail to the ECR. InTheMiddleOfTransaction is true for any request that is not an
            // ICheckStateReq.
            var askForPrintArgs = new WaitingConfirmEventArgs();
            askForPrintArgs.TerminalName = originalRequest.TerminalName;
            askForPrintArgs.InvoiceNumber = transactionResponse.ErrorMessage.ConfirmData.InvoiceNumber;
            askForPrintArgs.InTheMiddleOfTransaction = (originalRequest is ICheckStateReq) == false;
            askForPrintArgs.UnfinishedTransactionDetail = transactionResponse.ErrorMessage.UnfinishedTransactionDetail;

            IePayResponse rsp;

            try
            {
                // A handler exception is caught and logged, and the original response is returned.
                // Nothing has been sent to the terminal at that point.
                ResolveWaitingConfirm(this, askForPrintArgs);
            }
            catch (Exception ex)
            {
                Logger.Error(_name, "Exception occurred while waiting for ECR to decide what to do with unconfirmed transaction. Returning original response.", ex);
                return transactionResponse;
            }

            // DoNothing and any unknown value return the original response. The two retry actions
            // continue and differ only in the Confirm flag of the TrConfirmReq.
            switch (askForPrintArgs.ResolveWith)
            {
                case WaitingConfirmEventArgs.ResolvingAction.DoNothing:
                    Logger.Info(_name, "ECR decided to do nothing regarding unfinished transaction. Returning original response.");
                    return transactionResponse;
                case WaitingConfirmEventArgs.ResolvingAction.ConfirmTransactionAndRetry:
                    Logger.Info(_name, "ECR decided confirm unfinished transaction and to retry the transaction.");
                    break; //  go on
                case WaitingConfirmEventArgs.ResolvingAction.RejectTransactionAndRetry:
                    Logger.Info(_name, "ECR decided reject unfinished transaction and to retry the transaction.");
                    break; //  go on
                default:
                    Logger.Warning(_name, "ECR returned unsupported action regarding unfinished transaction. Returning original response.");
                    return transactionResponse;
            }


            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();

                // Confirm is true only for ConfirmTransactionAndRetry. A reject uses the same
                // request type with Confirm = false.
                var confirmRq = new TrConfirmReq()
                {
                    TerminalName = originalRequest.TerminalName,
                    InvoiceNumber = transactionResponse.ErrorMessage.ConfirmData.InvoiceNumber,
                    Confirm = (askForPrintArgs.ResolveWith == WaitingConfirmEventArgs.ResolvingAction.ConfirmTransactionAndRetry)
                };

                if (_comm.SendAndReceive(confirmRq, out rsp, null) == false)
                {
                    Logger.Warning(_name, "Failed to send confirm/reject command to ePay. Returning original response.");
                    return transactionResponse;
                }

                // A reply other than ePayTrConfirmRsp means the pending transaction was not
                // settled, so no retry is attempted.
                var confirmTrRsp = rsp as ePayTrConfirmRsp;
                if (confirmTrRsp == null)
                {
                    Logger.Warning(_name, "Unfinished transaction still not confirmed/rejected. Returning original response.");
                    return transactionResponse;
                }

                // This notification runs outside any try/catch here. An exception from
                // ResolvedWaitingConfirmDetails leaves the method, after the finally block logs
                // the timing.
                if (ResolvedWaitingConfirmDetails == null)
                {
                    Logger.Info(_name, "Nobody is listening to ResolvedWaitingConfirmDetails. Can not inform ECR.");
                }
                else
                {
                    var waitingConfirmResult = new ResolvedWaitingConfirmDetailsEventArgs();
                    waitingConfirmResult.TerminalName = confirmRq.TerminalName;
                    waitingConfirmResult.InvoiceNumber = confirmRq.InvoiceNumber;
                    waitingConfirmResult.EcrTag = askForPrintArgs.EcrTag;
                    // Confirmed on the reply is read as success of the command itself: Confirmed
                    // with a reject action is reported as Rejected, and false is reported as
                    // Error.
                    if (!confirmTrRsp.Confirmed)
                    {
                        waitingConfirmResult.Result = ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Error;
                    }
                    else
                    {
                        waitingConfirmResult.Result = (
                            askForPrintArgs.ResolveWith == WaitingConfirmEventArgs.ResolvingAction.ConfirmTransactionAndRetry
                            ? ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Confirmed
                            : ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Rejected
                        );
                    }

                    ResolvedWaitingConfirmDetails(this, waitingConfirmResult);
                }

                // The ECR hears about a failed confirm/reject before this check, so it is informed
                // even though the original response is then returned.
                if (!confirmTrRsp.Confirmed)
                {
                    Logger.Warning(_name, "Unfinished transaction still not confirmed/rejected. Returning original response.");
                    return transactionResponse;
                }
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolveWaitingConfirmCommand (Confirm/Reject) took {0} ms.", sw.ElapsedMilliseconds);
            }

            if (askForPrintArgs.ResolveWith == WaitingConfirmEventArgs.ResolvingAction.ConfirmTransactionAndRetry)
            {
                Logger.Info(_name, "Unfinished transaction confirmed. Retrying original request.");
            }
            else
            {
                Logger.Info(_name, "Unfinished transaction rejected. Retrying original request.");
            }

            // The timer is reused for the retry. The 500 ms pause before resending falls outside
            // the measured time because Start comes after it.
            sw.Reset();
            try
            {
                // Wait a bit before re-sending the transaction. Just to be on the safe side.
                Thread.Sleep(500);

                sw.Start();
                if (_comm.SendAndReceive(originalRequest, out rsp, null) == false)
                {
                    return transaction_ProperCommsFailure();
                }

                // The retry result is wrapped in the base ePayResponseBaseEx and is not resolved
                // again for WaitingConfirmCommand. Resolve does pass it on to the completion and
                // voice-authorisation resolvers.
                return new ePayResponseBaseEx(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolveWaitingConfirmCommand (Original request) took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Waiting Completion Command

        /// <summary>
        /// Settles a pending pre-authorisation completion. The ECR chooses accept or reject and an
        /// actual amount, a CompletionReq is sent, and the result goes to
        /// ResolvedWaitingCompletionDetails. If the ECR then picks Confirm or Reject, that
        /// completion is confirmed or rejected, and finally the original request is resent without
        /// a pause.
        /// </summary>
        private ePayResponseBaseEx ResolveWaitingCompletionCommand(ePayResponseBaseEx originalTransactionResponse, IePayRequest originalRequest)
        {
            // Only the WaitingCompletionTransaction reason is handled. Anything else goes on
            // unchanged to the voice-authorisation resolver.
            if (originalTransactionResponse.HasErrorOccured == false || originalTransactionResponse.ErrorMessage.Reason != ePayErrorMsg.ErrorReason.WaitingCompletionTransaction)
            {
                return originalTransactionResponse;
            }

            if (_settings.ResolveWaitingCompletion == false)
            {
                Logger.Debug(_name, "Waiting completion detected, but resolving is not allowed.");
                return originalTransactionResponse;
            }
            // Uses the same ICheckStateReq rule as the confirm resolver, with the
            // completion-specific setting checked first.
            if (_settings.AllowResolvingDuringTransaction == false && (originalRequest is ICheckStateReq) == false)
            {
                Logger.Debug(_name, "Waiting completion detected, but resolving during transaction is not allowed.");
                return originalTransactionResponse;
            }

            if (originalTransactionResponse.ErrorMessage.CompletionData == null)
            {
                Logger.Warning(_name, "ePay is waiting completion command, but completion data is not specified. Can not resolve. Returning original response.");
                return originalTransactionResponse;
            }
            Logger.Warning(_name, "ePay is waiting pre-authorization completion command for invoice number {0}. Asking ECR what to do with this.", originalTransactionResponse.ErrorMessage.CompletionData.InvoiceNumber);
            if (ResolveWaitingCompletion == null)
            {
                Logger.Info(_name, "Nobody is listening to WaitingCompletionCommandReceived. Returning original response.");
                return originalTransactionResponse;
            }

            // ResolveWith starts as DoNothing, so a handler that sets nothing leaves the pending
            // completion alone. The authorised amount, approval code and authorisation sequence
            // come from CompletionData for the ECR to inspect.
            var args = new WaitingCompletionEventArgs()
            {
                ResolveWith = WaitingCompletionEventArgs.ResolvingAction.DoNothing,
                TerminalName = originalRequest.TerminalName,
                InvoiceNumber = originalTransactionResponse.ErrorMessage.CompletionData.InvoiceNumber,
                ResolvingDataPresent = originalTransactionResponse.ErrorMessage.CompletionData.DataPresent,
                ApprovalCode = originalTransactionResponse.ErrorMessage.CompletionData.ApprovalCode,
                AuthorizationSequence = originalTransactionResponse.ErrorMessage.CompletionData.AuthorizationSequence,
                AuthorizedAmount = originalTransactionResponse.ErrorMessage.CompletionData.Amount,
                InTheMiddleOfTransaction = (originalRequest is ICheckStateReq) == false,
                UnfinishedTransactionDetail = originalTransactionResponse.ErrorMessage.UnfinishedTransactionDetail
            };

            IePayResponse rsp;

            try
            {
                ResolveWaitingCompletion(this, args);

                // ActualAmount is checked right after the handler. A negative value throws into
                // the catch below, and the original response is returned before the action is
                // looked at.
                ValidateAmount(args.ActualAmount);
            }
            catch (Exception ex)
            {
                Logger.Error(_name, "Exception occurred while waiting for ECR to decide what to do with transaction waiting completion. Returning original response.", ex);
                return originalTransactionResponse; ;
            }

            switch (args.ResolveWith)
            {
                case WaitingCompletionEventArgs.ResolvingAction.DoNothing:
                    Logger.Info(_name, "ECR decided to do nothing regarding unfinished transaction. Returning original response.");
                    return originalTransactionResponse;
                case WaitingCompletionEventArgs.ResolvingAction.AcceptTransactionAndRetry:
                    Logger.Info(_name, "ECR decided accept unfinished transaction and to retry the transaction.");
                    break; //  go on
                case WaitingCompletionEventArgs.ResolvingAction.RejectTransactionAndRetry:
                    Logger.Info(_name, "ECR decided reject unfinished transaction and to retry the transaction.");
                    break; //  go on
                default:
                    Logger.Warning(_name, "ECR returned unsupported action regarding unfinished transaction. Returning original response.");
                    return originalTransactionResponse;
            }



            Stopwatch sw = new Stopwatch();
            Messages.ePayTransactionResponse completionDetails;
            try
            {
                sw.Start();

                // OriginalAmount falls back to 0 when CompletionData gave no amount. The terminal
                // language is left null.
                var completionReq = new CompletionReq()
                {
                    TerminalName = originalRequest.TerminalName,
                    InvoiceNumber = args.InvoiceNumber,
                    TerminalLanguage = null,
                    Accept = (args.ResolveWith == WaitingCompletionEventArgs.ResolvingAction.AcceptTransactionAndRetry),
                    OriginalAmount = args.AuthorizedAmount ?? 0,
                    ActualAmount = args.ActualAmount
                };

                // A send failure does not end the method. completionDetails becomes a -3/-1 error
                // response, so the ECR is still told the completion failed.
                if (_comm.SendAndReceive(completionReq, out rsp, null) == false)
                {
                    Logger.Warning(_name, "Failed to send completion command to ePay.");
                    completionDetails = transaction_ProperCommsFailure();
                }
                else
                {
                    completionDetails = new ePayTransactionResponse(rsp);
                }

                // Without a listener the method stops after sending the completion. The completion
                // is then neither confirmed nor rejected from here, and the original response is
                // returned.
                if (ResolvedWaitingCompletionDetails == null)
                {
                    Logger.Warning(_name, "Nobody is listening to ResolvedCompletionDetailsReceived. Returning original response.");
                    return originalTransactionResponse;
                }

                var waitingCompletionEventArgs = new ResolvedWaitingCompletionDetailsEventArgs()
                {
                    TerminalName = completionReq.TerminalName,
                    PreauthInvoiceNumber = completionReq.InvoiceNumber,
                    CompletionResponse = completionDetails,
                    EcrTag = args.EcrTag
                };

                // Unlike the confirm resolver, exceptions from this details handler are caught,
                // and the original response is returned.
                try
                {
                    ResolvedWaitingCompletionDetails(this, waitingCompletionEventArgs);
                }
                catch (Exception ex)
                {
                    Logger.Error(_name, "Exception occurred while waiting for ECR to decide what to do with completion transaction. Returning original response.", ex);
                    return originalTransactionResponse;
                }

                if (completionDetails.HasErrorOccured)
                {
                    // let's respect this situation as if nothing happened
                    // we ignore resolving of waiting confirmation here on purpose
                    // main reason for this is that there is no way to know the invoice number for the completion transaction
                    // that was maybe performed, as complection have failed

                    Logger.Info(_name, "ECR was informed of the error that has occurred. Returning original response.");
                    return originalTransactionResponse;
                }

                // A Confirm or Reject decision is needed before anything else is sent. Any other
                // value leaves the completion transaction as it is.
                if (waitingCompletionEventArgs.ResolveWith != ResolvedWaitingCompletionDetailsEventArgs.ResolvingAction.Confirm &&
                    waitingCompletionEventArgs.ResolveWith != ResolvedWaitingCompletionDetailsEventArgs.ResolvingAction.Reject)
                {
                    Logger.Info(_name, "ECR decided to do nothing after completion transaction details were sent to it. Returning original response.");
                    return originalTransactionResponse;
                }


                // The confirm targets the invoice number of the new completion transaction from
                // completionDetails, not the pre-authorisation's invoice stored in args.
                var confirmRq = new TrConfirmReq()
                {
                    TerminalName = originalRequest.TerminalName,
                    InvoiceNumber = completionDetails.TransactionDetails.InvoiceNumber,
                    Confirm = (waitingCompletionEventArgs.ResolveWith == ResolvedWaitingCompletionDetailsEventArgs.ResolvingAction.Confirm)
                };

                if (_comm.SendAndReceive(confirmRq, out rsp, null) == false)
                {
                    Logger.Warning(_name, "Failed to send confirm/reject command for completion transaction we have sent to ePay. Returning original response.");
                    return originalTransactionResponse;
                }

                var confirmTrRsp = rsp as ePayTrConfirmRsp;
                if (confirmTrRsp == null)
                {
                    Logger.Warning(_name, "Completion transaction is not confirmed/rejected. Returning original response.");
                    return originalTransactionResponse;
                }

                // Reuses the ResolvedWaitingConfirmDetails event, so the ECR hears about this
                // confirm/reject just as it would for a directly pending transaction.
                if (ResolvedWaitingConfirmDetails == null)
                {
                    Logger.Info(_name, "Nobody is listening to ResolvedWaitingConfirmDetails. Can not inform ECR.");
                }
                else
                {
                    var waitingConfirmResult = new ResolvedWaitingConfirmDetailsEventArgs();
                    waitingConfirmResult.TerminalName = confirmRq.TerminalName;
                    waitingConfirmResult.InvoiceNumber = confirmRq.InvoiceNumber;
                    waitingConfirmResult.EcrTag = waitingCompletionEventArgs.EcrTag;
                    if (!confirmTrRsp.Confirmed)
                    {
                        waitingConfirmResult.Result = ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Error;
                    }
                    else
                    {
                        waitingConfirmResult.Result = (
                            waitingCompletionEventArgs.ResolveWith == ResolvedWaitingCompletionDetailsEventArgs.ResolvingAction.Confirm
                            ? ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Confirmed
                            : ResolvedWaitingConfirmDetailsEventArgs.ActionResult.Rejected
                        );
                    }

                    ResolvedWaitingConfirmDetails(this, waitingConfirmResult);
                }

                // A confirm/reject that fails ends resolving here, after the ECR has been
                // notified, and the original request is not retried.
                if (!confirmTrRsp.Confirmed)
                {
                    Logger.Warning(_name, "Completion transaction still not confirmed/rejected. Returning original response.");
                    return originalTransactionResponse;
                }
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolveWaitingCompletionCommand (Accept/Reject) took {0} ms.", sw.ElapsedMilliseconds);
            }

            if (args.ResolveWith == WaitingCompletionEventArgs.ResolvingAction.AcceptTransactionAndRetry)
            {
                Logger.Info(_name, "Completion transaction performed. Retrying original request.");
            }
            else
            {
                Logger.Info(_name, "Completion transaction rejected. Retrying original request.");
            }

            sw.Reset();
            try
            {
                sw.Start();
                // The retry result is returned as an ePayTransactionResponse. Resolve then passes
                // it only to the voice-authorisation resolver.
                if (_comm.SendAndReceive(originalRequest, out rsp, null) == false)
                {
                    return transaction_ProperCommsFailure();
                }

                return new ePayTransactionResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolveWaitingCompletionCommand (Original request) took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        #endregion

        #region Waiting Voice Authorisation Command

        /// <summary>
        /// Settles a transaction waiting for voice authorisation. The ECR supplies approval or
        /// decline, VoiceAuthReq is sent, and the result goes through
        /// ResolvedWaitingVoiceAuthorisationDetails. A Confirm or Reject decision then sends
        /// TrConfirmReq, and the original request is resent. Each earlier exit returns the given
        /// response.
        /// </summary>
        private ePayResponseBaseEx ResolveWaitingVoiceAuthorisationCommand(ePayResponseBaseEx originalTransactionResponse, IePayRequest originalRequest)
        {
            if (originalTransactionResponse.HasErrorOccured == false || originalTransactionResponse.ErrorMessage.Reason != ePayErrorMsg.ErrorReason.WaitingVoiceAuthorisationCommand)
            {
                return originalTransactionResponse;
            }

            if (_settings.ResolveWaitingVoiceAuthorisation == false)
            {
                Logger.Debug(_name, "Waiting voice authorisation detected, but resolving is not allowed.");
                return originalTransactionResponse;
            }
            if (_settings.AllowResolvingDuringTransaction == false && (originalRequest is ICheckStateReq) == false)
            {
                Logger.Debug(_name, "Waiting voice authorisation detected, but resolving during transaction is not allowed.");
                return originalTransactionResponse;
            }

            // The invoice number for VoiceAuthReq comes from VoiceAuthorisationData, so resolving
            // stops when it is absent.
            if (originalTransactionResponse.ErrorMessage.VoiceAuthorisationData == null)
            {
                Logger.Warning(_name, "ePay is waiting voice authorisation command, but voice authorisation data is not specified. Can not resolve. Returning original response.");
                return originalTransactionResponse;
            }
            Logger.Warning(_name, "ePay is waiting voice authorisation command for invoice number {0}. Asking ECR what to do with this.", originalTransactionResponse.ErrorMessage.VoiceAuthorisationData.InvoiceNumber);
            if (ResolveWaitingVoiceAuthorisation == null)
            {
                Logger.Info(_name, "Nobody is listening to ResolveWaitingVoiceAuthorisation. Returning original response.");
                return originalTransactionResponse;
            }

            // Starts at DoNothing. The handler must change ResolveWith for anything to be sent.
            var voiceAuthorisationArgs = new WaitingVoiceAuthorisationEventArgs()
            {
                ResolveWith = WaitingVoiceAuthorisationEventArgs.ResolvingAction.DoNothing,
                InvoiceNumber = originalTransactionResponse.ErrorMessage.VoiceAuthorisationData.InvoiceNumber,
                UnfinishedTransactionDetails = originalTransactionResponse.ErrorMessage.UnfinishedTransactionDetail
            };

            IePayResponse rsp;

            try
            {
                ResolveWaitingVoiceAuthorisation(this, voiceAuthorisationArgs);
                // The approval code is checked only for an approval. A blank code throws into the
                // catch below and the original response is returned.
                if (voiceAuthorisationArgs.ResolveWith == WaitingVoiceAuthorisationEventArgs.ResolvingAction.ApproveTransactionAndRetry)
                {
                    ValidateApprovalCode(voiceAuthorisationArgs.ApprovalCode);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(_name, "Exception occurred while waiting for ECR to decide what to do with transaction waiting voice authorisation. Returning original response.", ex);
                return originalTransactionResponse;
            }

            switch (voiceAuthorisationArgs.ResolveWith)
            {
                case WaitingVoiceAuthorisationEventArgs.ResolvingAction.DoNothing:
                    Logger.Info(_name, "ECR decided to do nothing regarding unfinished transaction. Returning original response.");
                    return originalTransactionResponse;
                case WaitingVoiceAuthorisationEventArgs.ResolvingAction.ApproveTransactionAndRetry:
                    Logger.Info(_name, "ECR said that transaction was approved by bank.");
                    break; //  go on
                case WaitingVoiceAuthorisationEventArgs.ResolvingAction.DeclineTransactionAndRetry:
                    Logger.Info(_name, "ECR or bank declined the transaction");
                    break; //  go on
                default:
                    Logger.Warning(_name, "ECR returned unsupported action regarding unfinished transaction. Returning original response.");
                    return originalTransactionResponse;
            }


            Stopwatch sw = new Stopwatch();
            try
            {
                sw.Start();

                // Approved is true only for ApproveTransactionAndRetry. The ECR's approval code is
                // sent in both cases.
                var voiceAuthorisationRequest = new VoiceAuthReq()
                {
                    TerminalName = originalRequest.TerminalName,
                    InvoiceNumber = voiceAuthorisationArgs.InvoiceNumber,
                    Approved = (voiceAuthorisationArgs.ResolveWith == WaitingVoiceAuthorisationEventArgs.ResolvingAction.ApproveTransactionAndRetry),
                    ApprovalCode = voiceAuthorisationArgs.ApprovalCode
                };

                Messages.ePayTransactionResponse voiceAuthorisationResponse;
                // A send failure still continues, as a -3/-1 error response, so the details event
                // can report it.
                if (_comm.SendAndReceive(voiceAuthorisationRequest, out rsp, null) == false)
                {
                    Logger.Warning(_name, "Failed to send voice authorisation command to ePay.");
                    voiceAuthorisationResponse = transaction_ProperCommsFailure();
                }
                else
                {
                    voiceAuthorisationResponse = new ePayTransactionResponse(rsp);
                }

                // Without a details listener, the voice authorisation may have been sent but is
                // not confirmed or rejected from here.
                if (ResolvedWaitingVoiceAuthorisationDetails == null)
                {
                    Logger.Warning(_name, "Nobody is listening to ResolvedWaitingVoiceAuthorisationDetails. Returning original response.");
                    return originalTransactionResponse;
                }

                // Only the response and the EcrTag are passed. The terminal name and invoice
                // number are not part of these args.
                var resolvedVoiceAuthorisationArgs = new ResolvedWaitingVoiceAuthorisationDetailsEventArgs()
                {
                    VoiceAuthorisationResponse = voiceAuthorisationResponse,
                    EcrTag = voiceAuthorisationArgs.EcrTag
                };

                try
                {
                    ResolvedWaitingVoiceAuthorisationDetails(this, resolvedVoiceAuthorisationArgs);
                }
                catch (Exception ex)
                {
                    Logger.Error(_name, "Exception occurred while waiting for ECR to decide what to do with voice authorisation transaction. Returning original response.", ex);
                    return originalTransactionResponse;
                }

                if (voiceAuthorisationResponse.HasErrorOccured)
                {
                    // let's respect this situation as if nothing happened
                    // we ignore resolving of waiting confirmation here on purpose
                    // main reason for this is that there is no way to know the invoice number for the completion transaction
                    // that was maybe performed, as complection have failed

                    Logger.Info(_name, "ECR was informed of the error that has occurred. Returning original response.");
                    return originalTransactionResponse;
                }

                // Any decision other than Confirm or Reject leaves the voice-authorised
                // transaction unconfirmed and returns the original response.
                if (resolvedVoiceAuthorisationArgs.ResolveWith != ResolvedWaitingVoiceAuthorisationDetailsEventArgs.ResolvingAction.Confirm &&
                    resolvedVoiceAuthorisationArgs.ResolveWith != ResolvedWaitingVoiceAuthorisationDetailsEventArgs.ResolvingAction.Reject)
                {
                    Logger.Info(_name, "ECR decided to do nothing after voice authorisation transaction details were sent to it. Returning original response.");
                    return originalTransactionResponse;
                }


                // Targets the invoice number of the transaction in the voice authorisation reply.
                var confirmRq = new TrConfirmReq()
                {
                    TerminalName = originalRequest.TerminalName,
                    InvoiceNumber = voiceAuthorisationResponse.TransactionDetails.InvoiceNumber,
                    Confirm = (resolvedVoiceAuthorisationArgs.ResolveWith == ResolvedWaitingVoiceAuthorisationDetailsEventArgs.ResolvingAction.Confirm)
                };

                if (_comm.SendAndReceive(confirmRq, out rsp, null) == false)
                {
                    Logger.Warning(_name, "Failed to send confirm/reject command for voice authorisation transaction we have sent to ePay. Returning original response.");
                    return originalTransactionResponse;
                }


                var confirmTrRsp = rsp as ePayTrConfirmRsp;
                // Both a missing ePayTrConfirmRsp and Confirmed = false end resolving. Unlike the
                // other two resolvers, ResolvedWaitingConfirmDetails is not raised here.
                if (confirmTrRsp == null || confirmTrRsp.Confirmed == false)
                {
                    Logger.Warning(_name, "Completion transaction is not confirmed/rejected. Returning original response.");
                    return originalTransactionResponse;
                }
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.ResolveWaitingVoiceAuthorisationCommand (Approve/Decline) took {0} ms.", sw.ElapsedMilliseconds);
            }

            if (voiceAuthorisationArgs.ResolveWith == WaitingVoiceAuthorisationEventArgs.ResolvingAction.ApproveTransactionAndRetry)
            {
                Logger.Info(_name, "Voice authorisation transaction approved. Retrying original request.");
            }
            else
            {
                Logger.Info(_name, "Voice authorisation transaction declined. Retrying original request.");
            }

            sw.Reset();
            try
            {
                sw.Start();
                // Last step of the chain. Its result goes back through Resolve to the public
                // caller's ActualResponse.
                if (_comm.SendAndReceive(originalRequest, out rsp, null) == false)
                {
                    return transaction_ProperCommsFailure();
                }

                return new ePayTransactionResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.ResolveWaitingVoiceAuthorisationCommand (Original request) took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        /// <summary>
        /// Builds the transaction-shaped failure used when SendAndReceive returns false. Code -3 is
        /// used after CloseConnection, and -1 otherwise, matching the codes listed in CommsFailure.
        /// </summary>
        private ePayTransactionResponse transaction_ProperCommsFailure()
        {
            //special status for closing
            if (_forceCloseSocket)
            {
                return new ePayTransactionResponse(new ePayErrorMsg(-3));
            }

            return new ePayTransactionResponse(new ePayErrorMsg(-1));
        }

        /// <summary>
        /// Same -3/-1 choice as transaction_ProperCommsFailure, wrapped as a screen response for
        /// the screen methods.
        /// </summary>
        private ePayScreenResponse screen_ProperCommsFailure()
        {
            //special status for closing
            if (_forceCloseSocket)
            {
                return new ePayScreenResponse(new ePayErrorMsg(-3));
            }

            return new ePayScreenResponse(new ePayErrorMsg(-1));
        }

        #endregion

        #region Daily Closing
        /// <summary>
        /// Sends DailyClosingReq and wraps the reply. It is not resolved, so a pending transaction
        /// reported here is returned as an error.
        /// </summary>
        public ePayDailyClosingResponse PerformDailyClosing(string terminalName)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new DailyClosingReq()
                {
                    TerminalName = terminalName,
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    return ePayDailyClosingResponse.CommunicationFailure(_forceCloseSocket);
                }

                return new ePayDailyClosingResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformBatchUpload took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Generic command response
        /// <summary>
        /// Sends a caller-built command string through GenericReq, with no terminal name and no
        /// validation. A send failure is turned into a decoded "002||-1|" or "002||-3|" message, so
        /// ePayCommandResponse wraps a decoded message whether the send failed or not.
        /// </summary>
        public ePayCommandResponse SendAndReceiveRaw(string command)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            var sw = new Stopwatch();
            try
            {
                sw.Start();


                var rq = new GenericReq()
                {
                    Request = command
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    rsp = CommsFailure("", _forceCloseSocket);
                }
                return new ePayCommandResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SendAndReceiveRaw took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        #endregion

        #region Validation
        /// <summary>
        /// Empty or null payloads are accepted. A payload containing '|' is rejected, because '|'
        /// separates fields in message text such as the one CommsFailure builds.
        /// </summary>
        private void ValidateCustomEcrPayload(string customEcrPayload)
        {
            if (string.IsNullOrEmpty(customEcrPayload))
            {
                return;
            }

            if (customEcrPayload.Contains('|'))
            {
                throw new ArgumentException("Must not contain '|'.", "customEcrPayload");
            }
        }

        /// <summary>
        /// Throws ArgumentNullException for empty and whitespace-only names as well as null.
        /// </summary>
        private void ValidateTerminalName(string terminalName)
        {
            if (string.IsNullOrWhiteSpace(terminalName))
            {
                throw new ArgumentNullException(nameof(terminalName));
            }
        }

        /// <summary>
        /// Used by VoiceAuthorisation and by the voice resolver, only when approving. It has the
        /// same blank rule as ValidateTerminalName.
        /// </summary>
        private void ValidateApprovalCode(string approvalCode)
        {
            if (string.IsNullOrWhiteSpace(approvalCode))
            {
                throw new ArgumentNullException(nameof(approvalCode));
            }
        }

        /// <summary>
        /// Zero passes. Only values below 0 throw. The confirm-amount and completion flows rely on
        /// this throw to cancel or stop.
        /// </summary>
        private void ValidateAmount(int amount)
        {
            if (amount < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(amount), "Amount can't be negative.");
            }
        }

        /// <summary>
        /// Zero passes. Only negative invoice numbers throw ArgumentOutOfRangeException.
        /// </summary>
        private void ValidateInvoiceNumber(int invoiceNumber)
        {
            if (invoiceNumber < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(invoiceNumber), "Invoice number can't be negative.");
            }
        }
        #endregion

        /// <summary>
        /// Will trigger the disconnect from the ePayCore.
        /// </summary>
        public void CloseConnection()
        {
            // Does nothing before SetUp. The flag is set before Disconnect, so calls failing
            // because of this disconnect report -3 instead of -1.
            if (_comm != null)
            {
                _forceCloseSocket = true;
                Logger.Info(_name, "ECR requested socket disconnect.");
                _comm.Disconnect();
            }
        }

        /// <summary>
        /// False before SetUp. Otherwise it reports the connection's own state.
        /// </summary>
        public bool IsConnected()
        {
            return _comm != null && _comm.IsConnected();
        }

        /// <summary>
        /// Must always return true, because ePayComm is initialized in SetUp() which must have been called
        /// before any of ePay functions was called.
        /// </summary>
        public bool OpenConnection()
        {
            // Returns false before SetUp, since there is no connection to open.
            if (_comm == null)
            {
                return false;
            }

            // The flag is cleared before connecting, so later failures are reported as -1 again.
            _forceCloseSocket = false;
            return _comm.Connect();
        }

        /// <summary>
        /// Cancels any currently active command. This is an async method
        /// and can not be used for any commands that have changed application
        /// state on EFT side.
        /// </summary>
        public void CancelCommand()
        {
            // Unlike CloseConnection, this throws before SetUp. It delegates entirely to
            // AbortCurrentCommand.
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            _comm.AbortCurrentCommand();
        }

        #region Device info
        /// <summary>
        /// Takes no terminal name. GetDeviceInfoReq has no fields to set, and the reply is wrapped
        /// without resolving.
        /// </summary>
        public ePayGetDeviceInfoRsp GetDeviceInfo()
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new GetDeviceInfoReq();

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    return ePayGetDeviceInfoRsp.CommunicationFailure(_forceCloseSocket);
                }
                return new ePayGetDeviceInfoRsp(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.GetDeviceInfo took {0} ms.", sw.ElapsedMilliseconds);
            }

        }
        #endregion

        #region Solnenor

        /// <summary>
        /// Unlike most operations, terminalName is not validated in the Solnenor and loyalty card
        /// methods.
        /// </summary>
        public ePaySolnenorBalanceInquiryResponse SolnenorBalanceInquiry(string terminalName, string terminalLanguage, string encryptionKey)
        {
            // Passes the terminal language and encryption key to SolnenorBalanceInquiryReq as
            // given. The reply is wrapped without resolving.
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            var sw = new Stopwatch();
            try
            {
                sw.Start();

                var rq = new SolnenorBalanceInquiryReq()
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage, 
                    EncryptionKey = encryptionKey
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    return ePaySolnenorBalanceInquiryResponse.CommunicationFailure(_forceCloseSocket);
                }
                return new ePaySolnenorBalanceInquiryResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolnenorBalanceInquiry took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// The bool cashout is sent as CashoutFlag 1 or 0. cuid fills CardUIDCheck. cardPayload is
        /// optional and fills CardPayloadBase64. The amount is not range-checked here.
        /// </summary>
        public ePaySolnenorBalanceModifyResponse SolnenorBalanceModify(string terminalName, string terminalLanguage, string encryptionKey, int amount, int ecrId, string ecrData, string cuid, bool cashout, string cardPayload = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            var sw = new Stopwatch();
            try
            {
                sw.Start();

                var rq = new SolnenorBalanceModifyReq()
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    EncryptionKey = encryptionKey,
                    Amount = amount,
                    EcrId = ecrId,
                    EcrData = ecrData,
                    CardUIDCheck = cuid,
                    CashoutFlag = cashout ? 1 : 0,
                    CardPayloadBase64 = cardPayload
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    return ePaySolnenorBalanceModifyResponse.CommunicationFailure(_forceCloseSocket);
                }
                return new ePaySolnenorBalanceModifyResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolnenorBalanceModify took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Sends a SolnenorRetryWriteReq carrying the card UID and a base64 card payload. The reply
        /// is wrapped as ePaySolnenorOverwriteResponse.
        /// </summary>
        public ePaySolnenorOverwriteResponse SolnenorOverwrite(string terminalName, string terminalLanguage, string encryptionKey, string cuid, string cardPayloadBase64)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            var sw = new Stopwatch();
            try
            {
                sw.Start();

                var rq = new SolnenorRetryWriteReq()
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    EncryptionKey = encryptionKey,
                    CardUID = cuid,
                    CardPayloadBase64 = cardPayloadBase64
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    return ePaySolnenorOverwriteResponse.CommunicationFailure(_forceCloseSocket);
                }
                return new ePaySolnenorOverwriteResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolnenorOverwrite took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Like SolnenorBalanceModify, but with SolnenorResetCardReq, and without the card UID,
        /// cashout flag or payload.
        /// </summary>
        public ePaySolnenorResetCardResponse SolnenorResetCard(string terminalName, string terminalLanguage, string encryptionKey, int amount, int ecrId, string ecrData)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            var sw = new Stopwatch();
            try
            {
                sw.Start();

                var rq = new SolnenorResetCardReq()
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    EncryptionKey = encryptionKey,
                    Amount = amount,
                    EcrId = ecrId,
                    EcrData = ecrData
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    return ePaySolnenorResetCardResponse.CommunicationFailure(_forceCloseSocket);
                }
                return new ePaySolnenorResetCardResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.SolnenorResetCard took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Loyalty Cards
        /// <summary>
        /// cardDataType is sent as an int, unchanged. The terminal name is not validated.
        /// </summary>
        public ePayReadLoyaltyCardResponse ReadLoyaltyCard(string terminalName, string terminalLanguage, int cardDataType)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }

            var sw = new Stopwatch();
            try
            {
                sw.Start();

                var rq = new LoyaltyCardReadReq()
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    CardDataType = cardDataType
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)
                {
                    return ePayReadLoyaltyCardResponse.CommunicationFailure(_forceCloseSocket);
                }
                return new ePayReadLoyaltyCardResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.ReadLoyaltyCard took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Reports

        /// <summary>
        /// A null batchNumber goes into the request unchanged. The format and host name are passed
        /// through. The wait is 60000 ms.
        /// </summary>
        public ePayPrintResponse PrintBatchReport(string terminalName, BatchReportPrintFormat format, string hostName, int? batchNumber)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            const int timeout = 60000; // 1 min
            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new TerminalPrintBatchReportReq()
                {
                    TerminalName = terminalName,
                    Format = format,
                    HostName = hostName,
                    BatchNumber = batchNumber
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, timeout) == false)
                {
                    return ePayPrintResponse.CommunicationFailure(_forceCloseSocket);
                }

                return new ePayPrintResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PrintBatchReport took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Same flow as PrintBatchReport, with TerminalPrintXReportReq and no batch number.
        /// </summary>
        public ePayPrintResponse PrintXReport(string terminalName, BatchReportPrintFormat format, string hostName)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            const int timeout = 60000; // 1 min
            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new TerminalPrintXReportReq()
                {
                    TerminalName = terminalName,
                    Format = format,
                    HostName = hostName
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, timeout) == false)
                {
                    return ePayPrintResponse.CommunicationFailure(_forceCloseSocket);
                }

                return new ePayPrintResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PrintXReport took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion

        #region Loyalty
        /// <summary>
        /// Balance and activate carry no amount, so only the terminal name is checked. Their
        /// replies go through Resolve like other transactions.
        /// </summary>
        public ePayTransactionResponse PerformMonriLoyaltyBalance(string terminalName, string terminalLanguage = null, string customEcrPayload = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new MonriLoyaltyBalanceReq()
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload,
                    CustomEcrRequestData = customEcrRequestData
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformMonriLoyaltyBalance took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        public ePayTransactionResponse PerformMonriLoyaltyActivate(string terminalName, string terminalLanguage = null, string customEcrPayload = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new MonriLoyaltyActivateReq()
                {
                    TerminalName = terminalName,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload,
                    CustomEcrRequestData = customEcrRequestData
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformMonriLoyaltyActivate took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// The amount goes into Amount1. This request has no CustomEcrRequestData field, unlike
        /// balance, activate, payment and void.
        /// </summary>
        public ePayTransactionResponse PerformMonriLoyaltyTopup(string terminalName, int amount, string terminalLanguage = null, string customEcrPayload = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new MonriLoyaltyTopupReq()
                {
                    TerminalName = terminalName,
                    Amount1 = amount,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload,
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformMonriLoyaltyTopup took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Same shape as the top-up: a validated amount in Amount1 and no CustomEcrRequestData.
        /// </summary>
        public ePayTransactionResponse PerformMonriLoyaltyPayout(string terminalName, int amount, string terminalLanguage = null, string customEcrPayload = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new MonriLoyaltyPayoutReq()
                {
                    TerminalName = terminalName,
                    Amount1 = amount,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload,
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformMonriLoyaltyPayout took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Carries both the custom payload and the custom request data along with the validated
        /// amount.
        /// </summary>
        public ePayTransactionResponse PerformMonriLoyaltyPayment(string terminalName, int amount, string terminalLanguage = null, string customEcrPayload = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateAmount(amount);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new MonriLoyaltyPaymentReq()
                {
                    TerminalName = terminalName,
                    Amount1 = amount,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload,
                    CustomEcrRequestData = customEcrRequestData
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformMonriLoyaltyPayment took {0} ms.", sw.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// Identifies the loyalty transaction by invoice number, which must be non-negative. The
        /// reply is resolved like the other transactions.
        /// </summary>
        public ePayTransactionResponse PerformMonriLoyaltyVoid(string terminalName, int invoiceNumber, string terminalLanguage = null, string customEcrPayload = null, string customEcrRequestData = null)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);
            ValidateInvoiceNumber(invoiceNumber);

            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new MonriLoyaltyVoidReq()
                {
                    TerminalName = terminalName,
                    InvoiceNumber = invoiceNumber,
                    TerminalLanguage = terminalLanguage,
                    CustomEcrPayload = customEcrPayload,
                    CustomEcrRequestData = customEcrRequestData
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, null) == false)                
                {
                    return transaction_ProperCommsFailure();
                }

                var trRsp = new ePayTransactionResponse(rsp);
                return new ePayTransactionResponse(Resolve(trRsp, rq).ActualResponse);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.PerformMonriLoyaltyReversal took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
        #endregion


        /// <summary>
        /// Same request shape as PrintBatchReport without a format. It returns the report data in
        /// ePayBatchReportResponse and waits 60000 ms.
        /// </summary>
        public ePayBatchReportResponse GetBatchReportData(string terminalName, string hostName, int? batchNumber)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            const int timeout = 60000; // 1 min
            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new TerminalGetBatchReportDataReq()
                {
                    TerminalName = terminalName,                    
                    HostName = hostName,
                    BatchNumber = batchNumber
                };

                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, timeout) == false)
                {
                    return ePayBatchReportResponse.CommunicationFailure(_forceCloseSocket);
                }

                return new ePayBatchReportResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.GetBatchReportData took {0} ms.", sw.ElapsedMilliseconds);
            }
        }



        /// <summary>
        /// Needs only the terminal name. It shares ePayBatchReportResponse and its failure result
        /// with GetBatchReportData.
        /// </summary>
        public ePayBatchReportResponse GetReportXData(string terminalName)
        {
            if (IsSetUp == false)
            {
                throw new Exception("ePayInterface not initialized properly.");
            }
            ValidateTerminalName(terminalName);

            const int timeout = 60000; // 1 min
            var sw = new Stopwatch();
            try
            {
                sw.Start();
                var rq = new TerminalGetReportXDataReq()
                {
                    TerminalName = terminalName,
                };
                IePayResponse rsp;
                if (_comm.SendAndReceive(rq, out rsp, timeout) == false)
                {
                    return ePayBatchReportResponse.CommunicationFailure(_forceCloseSocket);
                }

                return new ePayBatchReportResponse(rsp);
            }
            finally
            {
                Logger.Trace(_name, "Diagnostics: ePay.GetReportXData took {0} ms.", sw.ElapsedMilliseconds);
            }
        }
    }
}
