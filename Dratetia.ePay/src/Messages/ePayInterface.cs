/*
 * Turns the pipe-delimited response strings of an ePay terminal into typed message objects, and
 * wraps those messages in per-operation result objects. Each message class derives from
 * ePayResponseBase. Its Decode keeps the raw text, splits it on '|' and hands the fields to the
 * subclass's DecodeInternal, which reads them by position. The wrapper classes take any
 * IePayResponse and expose it as Details only when it has the expected message type. ePayErrorMsg
 * holds the terminal's numeric error code and, for some codes, extra invoice, completion or
 * embedded-transaction data. Static CommunicationFailure helpers build a wrapper around a locally
 * made error, so link failures reach callers in the same shape as terminal replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dratetia.ePay.Messages;
using Dratetia.ePay.Messages.Internal;

namespace Dratetia.ePay.Messages
{
    #region --- ePayErrorMsg ---

    /// <summary>
    /// Error reply from the terminal, also built locally for communication or unexpected-response
    /// failures. A decoded message supplies the terminal id, numeric code and text in fields 1 to
    /// 3. Later fields are read only for particular codes, plus an optional Base64 transaction in
    /// field 8.
    /// </summary>
    public sealed class ePayErrorMsg : ePayResponseBase
    {
        /// <summary>
        /// Names for the values stored in Code. The values fall into bands: negative values, small
        /// positive values, the 1000s, then the 2000s to 5000s by name prefix (card reader, Emv,
        /// Pinpad, print). Only the numeric value matters when matching, so listing order has no
        /// effect.
        /// </summary>
        public enum ErrorReason
        {
            /// <summary>
            /// The negative values are the ones this file assigns itself, through
            /// CommunicationFailure (force selects -3 over -1) and through ePayScreenResponse when
            /// a reply has an unknown type.
            /// </summary>
            CommunicationDisconnected               = -3,
            UnexpectedResponseFromePay              = -2,
            CommunicationError                      = -1,
            Error                                   = 1,
            DeviceUpgradeInProgress                 = 2,
            TerminalNameUnknown                     = 3,
            TerminalIsBusy                          = 4,
            FailedToUpdateDeviceParameters          = 5,
            FailedToObtainCustomerCardData          = 6,
            ProcessingConfirmFailed                 = 7,
            ProcessingRejectFailed                  = 8,
            ProcessingAuthorizationFailed           = 9,
            EcrDisconnected                         = 10,
            EcrAborted                              = 11,
            WriteCardDataFailed                     = 12,
            TerminalNotConfigured                   = 13,
            /// <summary>
            /// WaitingConfirmCommand (1001) and WaitingVoiceAuthorisationCommand (1002) make
            /// DecodeInternal look for an invoice number, either in field 4 or inside the message
            /// text.
            /// </summary>
            WaitingConfirmCommand                   = 1001,
            WaitingVoiceAuthorisationCommand        = 1002,
            InvalidTerminalState                    = 1003,
            InvalidRequestType                      = 1004,
            RequestProcessingError                  = 1005,
            ProcessingAnotherTransaction            = 1006,
            ProcessingConfirmCommand                = 1007,
            AmountNegativeOrZero                    = 1008,
            AmountLowerThanAllowedMinimumUseCash    = 1009,
            AmountHigherThanAllowedMaximum          = 1010,
            AmountInvalid                           = 1011,
            InvoiceNumberInvalid                    = 1012,
            CurrencyCodeInvalid                     = 1013,
            CardExpirationDateCheckError            = 1014,
            BadTrack2                               = 1015,
            InvalidAuthorizationSequence            = 1016,
            InvalidApprovalCode                     = 1017,
            /// <summary>
            /// WaitingCompletionTransaction (1018) makes DecodeInternal fill CompletionData from
            /// fields 4 to 7.
            /// </summary>
            WaitingCompletionTransaction            = 1018,
            CardUsedToManyTimes                     = 1019,
            CardExpired                             = 1020,
            CardIsNotSupportedByPosApplication      = 1021,
            OriginalPreAuthorizationTransactionWasNotApproved   = 1022,
            CompletionWithZeroAmountIsNotAllowed                = 1023,
            FailedToObtainAmountAndCustomDataFromCashRegister   = 1024,
            AcquirerTidNotSpecifiedInRequest        = 1025,
            AcquirerTidNotConfigured                = 1026,
            BatchUploadFailed                       = 1027,
            SaleNotAllowed                          = 1028,
            PreauthorizationNotAllowed              = 1029,
            UserCanceledTransactionDuringDCCPrompt          = 1030,
            ErrorDuringDCCProcessing                        = 1031,
            TimeoutDuringDCCProcessing                      = 1032,
            UserCanceledTransactionDuringInstalmentPrompt   = 1040,
            ErrorDuringInstalmentProcessing                 = 1041,
            TimeoutDuringInstalmentProcessing               = 1042,
            TransactionAlreadyVoided                = 1050,
            TransactionNotApproved                  = 1051,
            AmountNotSame                           = 1052,
            CurrencyCodeChanged                     = 1053,
            NewAmountOverAuthorizedAmount           = 1054,
            Void_NoTransactionFound                 = 1055,
            TransactionDetailsNotAvailable          = 1056,
            InstalmentNumberInvalid                 = 1057,
            ReferenceNumberInvalid                  = 1058,
            RbicaNotAllowed                         = 1060,
            DataCheck_ParameterInvalid              = 1061,
            DataCheck_RbicaNotPossible              = 1062,
            DataCheck_BalanceTooLow                 = 1063,
            DataCheck_VoidNotAllowed                = 1064,
            DataCheck_CompletionNotAllowed          = 1065,
            LowBatteryNotCharging                   = 1066,
            LowBatteryWhileCharging                 = 1067,
            DataCheck_CardNotMatching               = 1068,
            DataCheck_RestrictionInvalid            = 1069,
            Reversal_NoTransactionFound             = 1070,
            Refund_NotAllowed                       = 1071,
            Restriction_NotMet                      = 1072,
            DataCheck_GracePeriodInvalid            = 1073,
            DataCheck_CashbackNotAllowed            = 1074,
            /// <summary>
            /// Sits out of numeric order among its neighbours; the value 9999 is what is compared,
            /// not the position.
            /// </summary>
            TransactionStatusPending                = 9999,
            BatchUploadRequired                     = 1080,
            BatchReportNotFound                     = 1081,
            DataCheck_EcrAuthTokenMissing           = 1090,
            AuthenticationFailed                    = 1091,
            Prompt_UserCanceled                     = 1100,
            Prompt_Error                            = 1101,
            Prompt_Timeout                          = 1102,
            DirectPayment_Error                     = 1200,
            DirectPayment_AcquirerNotConfigured     = 1201,
            DirectPayment_Timeout                   = 1202,
            DirectPayment_UserCancel                = 1203,
            CardReaderTimeout                           = 2002,
            CardReaderUserCanceledOperation             = 2003,
            CardReaderError                             = 2004,
            CardReaderErrorReadingLoyaltyCard           = 2006,
            CardReaderSecurityError                     = 2007,
            CardReaderSecurityErrorLoyaltyCard          = 2008,
            CardReaderFailedToReadCardData              = 2009,
            EmvLanguageError                            = 3001,
            EmvUserCanceledLanguageSelection            = 3002,
            EmvLanguageSelectionTimeout                 = 3003,
            EmvUserCanceledApplicationSelection          = 3004,
            EmvApplicationSelectionTimeout              = 3005,
            EmvCardBlocked                              = 3006,
            EmvLoadParametersError                      = 3007,
            EmvApplicationReselect                      = 3008,
            EmvCardRemoved                              = 3009,
            EmvPanError                                 = 3010,
            EmvTrack2Error                              = 3011,
            EmvTagListEmpty                             = 3012,
            EmvFallbackError                            = 3013,
            EmvApplicationSelectionError                = 3014,
            EmvPinEntryFailed                           = 3018,
            EmvGeneralError                             = 3099,
            EmvNoResponseFromTerminal                   = 3100,
            EmvFallbackIsNotAllowed                     = 3200,
            PinpadTimout                            = 4001,
            PinpadUserCanceledOperation             = 4002,
            PinpadError                             = 4003,
            PinpadKeyError                          = 4004,
            PinpadGeneralError                      = 4005,
            PinpadPinIsIncorrect                    = 4006,
            EmvOfflinePinError                      = 4007,
            EmvOfflinePinTimeout                    = 4008,
            EmvOfflinePinErr_Pb                     = 4009,
            PrintNotAllowed                         = 5000,
            PrintNoTicketInformation                = 5001,
            PrintNoPaper                            = 5002,
            PrintCoverOpen                          = 5003,
            PrintFailed                             = 5004,
        };

        #region --- Properties ---

        /// <summary>
        /// Marker looked up with LastIndexOf in the message text. It includes the trailing space,
        /// so the text after it starts directly with the digits.
        /// </summary>
        private const string INVOICENUMBERSTRINGSEARCH = "invoiceNr: ";

        public string TerminalId { get; set; }

        /// <summary>
        /// Plain cast of Code. A code with no named member still gives an enum value, which prints
        /// as its number.
        /// </summary>
        public ErrorReason Reason  { get { return (ErrorReason)Code; } }

        /// <summary>
        /// Raw numeric code as received or as passed to the internal constructor; Reason is derived
        /// from it on every read.
        /// </summary>
        public int Code { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// At most one of these three is set by DecodeInternal, chosen by Reason. All stay null for
        /// other codes, and also when no invoice number could be found.
        /// </summary>
        public ePayErrorMsgWaitingCompletionData CompletionData { get; private set; }
        public ePayErrorMsgWaitingConfirmData ConfirmData { get; private set; }
        public ePayErrorMsgWaitingVoiceAuthorisationData VoiceAuthorisationData { get; private set; }

        #region --- Unfinished Transaction Details V9.3 ---

        /// <summary>
        /// Field 8 exactly as received, Base64 text; null when the message has 8 fields or fewer.
        /// </summary>
        public string UnfinishedTransactionDetail_B64 { get; internal set; }

        /// <summary>
        /// UTF-8 text decoded from the Base64 field. It is itself a complete message string that is
        /// fed back through Factory.Decode.
        /// </summary>
        public string UnfinishedTransactionDetail_Raw { get; internal set; }

        /// <summary>
        /// Transaction parsed from the raw detail. It is left null when the field is absent or
        /// empty, or when parsing or the cast to ePayTrRsp failed.
        /// </summary>
        public ePayTrRsp UnfinishedTransactionDetail { get; internal set; }

        #endregion

        #endregion

        #region --- Construction / Destruction ---

        /// <summary>
        /// Used for locally built errors. It skips Decode, so ActualMessage, ActualMessageFields
        /// and TerminalId stay null.
        /// </summary>
        internal ePayErrorMsg(int code, string message = null) : this()
        {
            Code = code;
            Message = message;
        }

        /// <summary>
        /// Passes isTerminating true and isAsync false to the base class, the same pair every
        /// message class in this file uses.
        /// </summary>
        public ePayErrorMsg() : base(true, false)
        {

        }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// Field layout: 1 terminal id, 2 numeric code, 3 text, then code-specific fields from 4,
        /// and the Base64 transaction in 8. Field 0 is not read. Fields 1 to 3 are indexed without
        /// length checks, so the message needs at least four fields.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalId = msgParts[1];
            // int.Parse throws FormatException when field 2 is not an integer, and the exception
            // leaves DecodeInternal.
            Code = int.Parse(msgParts[2]);
            Message = msgParts[3];

            if (Reason == ErrorReason.WaitingConfirmCommand)
            {
                // get the number from 8.0 API.
                // 8.0: eP|DE|1001|Confirm Command Has not been Received Yet!, invoiceNr: 123
                // 10.0: eP|DE|1001|Confirm Command Has not been Received Yet!|123

                // There is a documented invoiceNr section, so first check whether we dont have that in there
                if (msgParts.Length > 4 && !string.IsNullOrEmpty(msgParts[4]))
                {
                    // Newer format, where the invoice number is its own field 4. int.Parse here
                    // throws on non-numeric content instead of falling back to the text search.
                    ConfirmData = new ePayErrorMsgWaitingConfirmData();
                    ConfirmData.InvoiceNumber = int.Parse(msgParts[4]);
                }
                else
                {
                    // if its not there, the terminal might be running in 8.0 mode. Then do the searching the old way.
                    int index = Message.LastIndexOf(INVOICENUMBERSTRINGSEARCH);

                    // Fallback for the older format. For the text "Confirm Command Has not been
                    // Received Yet!, invoiceNr: 123", LastIndexOf finds the marker, the substring
                    // after it is "123", and InvoiceNumber becomes 123.
                    int invoiceNumber;
                    // TryParse needs everything after the marker to be a number. Any trailing
                    // text, or a missing marker (index -1), leaves ConfirmData null and throws
                    // nothing.
                    if (index >= 0 && int.TryParse(Message.Substring(index + INVOICENUMBERSTRINGSEARCH.Length), out invoiceNumber) == true)
                    {
                        ConfirmData = new ePayErrorMsgWaitingConfirmData();
                        ConfirmData.InvoiceNumber = invoiceNumber;
                    }
                }
            }
            else if (Reason == ErrorReason.WaitingVoiceAuthorisationCommand)
            {
                // get the number from 8.0 API.
                // 8.0: eP|DE|1002|Confirm Command Has not been Received Yet!, invoiceNr: 123
                // 10.0: eP|DE|1002|Confirm Command Has not been Received Yet!|123

                // There is a documented invoiceNr section, so first check whether we dont have that in there
                if (msgParts.Length > 4 && !string.IsNullOrEmpty(msgParts[4]))
                {
                    // Same rule as the confirm case: a non-empty field 4 is parsed strictly into
                    // VoiceAuthorisationData.
                    VoiceAuthorisationData = new ePayErrorMsgWaitingVoiceAuthorisationData();
                    VoiceAuthorisationData.InvoiceNumber = int.Parse(msgParts[4]);
                }
                else
                {
                    // if its not there, the terminal might be running in 8.0 mode. Then do the searching the old way.
                    int index = Message.LastIndexOf(INVOICENUMBERSTRINGSEARCH);

                    int invoiceNumber;
                    // Same text fallback as the confirm case. "..., invoiceNr: 45" gives
                    // InvoiceNumber 45, and anything unparseable leaves VoiceAuthorisationData
                    // null.
                    if (index >= 0 && int.TryParse(Message.Substring(index + INVOICENUMBERSTRINGSEARCH.Length), out invoiceNumber) == true)
                    {
                        VoiceAuthorisationData = new ePayErrorMsgWaitingVoiceAuthorisationData();
                        VoiceAuthorisationData.InvoiceNumber = invoiceNumber;
                    }
                }
            }
            else if (Reason == ErrorReason.WaitingCompletionTransaction)
            {
                // Completion data is created only when field 4 is present and non-empty; there is
                // no text fallback for this code.
                if (msgParts.Length > 4 && !string.IsNullOrEmpty(msgParts[4]))
                {
                    CompletionData = new ePayErrorMsgWaitingCompletionData();
                    CompletionData.InvoiceNumber = int.Parse(msgParts[4]);

                    // Fields 5 and 6 are copied only when present and non-empty, so either may
                    // stay null; DataPresent reports whether all parts arrived.
                    if (msgParts.Length > 5 && !string.IsNullOrEmpty(msgParts[5])) { CompletionData.AuthorizationSequence = msgParts[5]; }

                    if (msgParts.Length > 6 && !string.IsNullOrEmpty(msgParts[6])) { CompletionData.ApprovalCode = msgParts[6]; }

                    // Amount stays null unless field 7 is present. When present, int.Parse throws
                    // on non-numeric content.
                    if (msgParts.Length > 7 && !string.IsNullOrEmpty(msgParts[7])) { CompletionData.Amount = int.Parse(msgParts[7]); }
                }
            }

            // V9.3 - Handle Unfinished Transactions.
            // Check whether the message also contains unfinished payment detail information
            if (msgParts.Length > 8)
            {
                // Read for any code, not only the waiting codes, whenever the message has at least
                // nine fields. An empty field 8 leaves the raw and parsed values null.
                UnfinishedTransactionDetail_B64 = msgParts[8];

                if (string.IsNullOrEmpty(UnfinishedTransactionDetail_B64) == false)
                {
                    // Base64 decoding happens before the try block, so a malformed field 8 throws
                    // FormatException out of DecodeInternal rather than being logged.
                    UnfinishedTransactionDetail_Raw = Encoding.UTF8.GetString(Convert.FromBase64String(UnfinishedTransactionDetail_B64));

                    try
                    {
                        // The catch covers both a failed Factory.Decode and an
                        // InvalidCastException when the inner message is not an ePayTrRsp.
                        UnfinishedTransactionDetail = (ePayTrRsp)Factory.Decode(UnfinishedTransactionDetail_Raw);
                    }
                    catch (Exception ex)
                    {
                        // Logs the decoded raw text with the exception, then clears the property,
                        // so callers see null rather than a half-built object.
                        Logger.Error("ePayErrorMsg", "Failed to parse UnfinishedTransactionDetail." + Environment.NewLine + UnfinishedTransactionDetail_Raw, ex);
                        UnfinishedTransactionDetail = null;
                    }
                }
            }
        }

        /// <summary>
        /// Code 1008 with an empty Message gives "Error message with code AmountNegativeOrZero
        /// (1008).", and with text it adds " and message '...'".
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(Message) == true)
            {
                return string.Format("Error message with code {0} ({1}).", Reason, Code);
            }
            else
            {
                return string.Format("Error message with code {0} ({1}) and message '{2}'.", Reason, Code, Message);
            }
        }

        #endregion
    }

    #endregion

    #region --- ePayErrorMsgWaitingCompletionData ---

    /// <summary>
    /// Extra data carried by a WaitingCompletionTransaction error, filled from fields 4 to 7.
    /// </summary>
    public sealed class ePayErrorMsgWaitingCompletionData
    {
        public int InvoiceNumber { get; internal set; }

        public string AuthorizationSequence { get; internal set; }

        public string ApprovalCode { get; internal set; }

        /// <summary>
        /// Nullable so a missing field 7 can be told apart from an amount of zero.
        /// </summary>
        public int? Amount { get; internal set; }

        /// <summary>
        /// True only when AuthorizationSequence and ApprovalCode are non-empty and Amount has a
        /// value. InvoiceNumber is not checked, because the object exists only when it was parsed.
        /// </summary>
        public bool DataPresent
        {
            get { return !string.IsNullOrEmpty(AuthorizationSequence) && !string.IsNullOrEmpty(ApprovalCode) && Amount != null; }
        }
    }

    #endregion

    #region --- ePayErrorMsgWaitingConfirmData ---

    /// <summary>
    /// Invoice number carried by a WaitingConfirmCommand error.
    /// </summary>
    public sealed class ePayErrorMsgWaitingConfirmData
    {
        public int InvoiceNumber { get; internal set; }
    }

    #endregion

    #region --- ePayErrorMsgWaitingVoiceAuthorisationData ---

    /// <summary>
    /// Invoice number carried by a WaitingVoiceAuthorisationCommand error.
    /// </summary>
    public sealed class ePayErrorMsgWaitingVoiceAuthorisationData
    {
        public int InvoiceNumber { get; internal set; }
    }

    #endregion

    #region --- ePayScreenResponse ---

    /// <summary>
    /// Result of a screen or form request. It holds either an error or an ePayFrmRsp, keeps the
    /// original response, and is not derived from ePayResponseBaseEx.
    /// </summary>
    public sealed class ePayScreenResponse
    {
        private const string _name = "ePayInterface";

        /// <summary>
        /// Derived from ErrorMessage, so it is true both for terminal errors and for replies of an
        /// unexpected type.
        /// </summary>
        public bool HasErrorOccured { get { return ErrorMessage != null; } }

        public ePayErrorMsg ErrorMessage { get; private set; }

        public ePayFrmRsp Details { get; private set; }

        public IePayResponse ActualResponse { get; private set; }

        /// <summary>
        /// Exactly one of ErrorMessage and Details ends up set. An ePayErrorMsg becomes the error,
        /// an ePayFrmRsp becomes Details, and any other type is replaced by an
        /// UnexpectedResponseFromePay (-2) error, while ActualResponse still holds what arrived.
        /// </summary>
        internal ePayScreenResponse(IePayResponse rsp)
        {
            ActualResponse = rsp;

            if (rsp is ePayErrorMsg)
            {
                ErrorMessage = rsp as ePayErrorMsg;
            }
            else if (rsp is ePayFrmRsp)
            {
                Details = rsp as ePayFrmRsp;
            }
            else
            {
                // Built with the internal constructor, so it has no message text and no terminal
                // id.
                ErrorMessage = new ePayErrorMsg((int)ePayErrorMsg.ErrorReason.UnexpectedResponseFromePay);
                Logger.Warning(_name, "Unknown response received from ePay. Type: {0}.", rsp.GetType());
            }
        }

        /// <summary>
        /// Each read builds a new instance carrying RequestProcessingError (1005).
        /// </summary>
        internal static ePayScreenResponse InvalidCommand
        {
            get { return new ePayScreenResponse(new ePayErrorMsg((int)ePayErrorMsg.ErrorReason.RequestProcessingError)); }
        }

        /// <summary>
        /// Each read builds a new instance carrying the generic Error code (1).
        /// </summary>
        public static ePayScreenResponse Error
        {
            get { return new ePayScreenResponse(new ePayErrorMsg((int)ePayErrorMsg.ErrorReason.Error)); }
        }

        /// <summary>
        /// The constructor sets exactly one of the two, so Details is set whenever there is no
        /// error.
        /// </summary>
        public override string ToString()
        {
            if (HasErrorOccured == true) { return ErrorMessage.ToString(); }
            else { return Details.ToString(); }
        }
    }

    #endregion

    #region --- ePayFrmRsp ---

    /// <summary>
    /// Reply to a displayed screen. Field 2 is a ScreenDisplayResult, and field 3 holds one value
    /// whose meaning depends on that result.
    /// </summary>
    public sealed class ePayFrmRsp : ePayResponseBase
    {
        #region --- Properties ---

        /// <summary>
        /// Field 3 as received, or null when the message has only three fields. The typed
        /// properties below read it according to Result.
        /// </summary>
        private string _value;

        public ScreenDisplayResult Result { get; private set; }

        /// <summary>
        /// Non-null only when Result is CommandPressed; the value is then field 3 parsed as an
        /// integer and cast to ButtonType. It is parsed on every read, not cached.
        /// </summary>
        public ButtonType? ButtonPressed
        {
            get { return Result == ScreenDisplayResult.CommandPressed ? (ButtonType)int.Parse(_value) : new ButtonType?(); }
        }

        /// <summary>
        /// Field 3 only when Result is AdditionalInfo; null for any other result.
        /// </summary>
        public string AdditionalInfo
        {
            get { return Result == ScreenDisplayResult.AdditionalInfo ? _value : null; }
        }

        /// <summary>
        /// Field 3 only when Result is EnteredValue; null for any other result.
        /// </summary>
        public string EnteredValue
        {
            get { return Result == ScreenDisplayResult.EnteredValue ? _value : null; }
        }

        /// <summary>
        /// Only when Result is SelectedItem, field 3 is parsed as an integer index on each read;
        /// otherwise null.
        /// </summary>
        public int? SelectedItemIndex
        {
            get { return Result == ScreenDisplayResult.SelectedItem ? int.Parse(_value) : new int?(); }
        }

        #endregion

        #region --- Construction / Destruction ---

        public ePayFrmRsp() : base(true, false)
        {
        }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// Field 1 is not read here. int.Parse throws on a non-numeric field 2, and _value stays
        /// null unless a field 3 exists.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            Result = (ScreenDisplayResult)int.Parse(msgParts[2]);

            if (msgParts.Length > 3)
            {
                _value = msgParts[3];
            }
        }

        /// <summary>
        /// The four known results format their matching typed property. Other results fall through
        /// to the generic text below.
        /// </summary>
        public override string ToString()
        {
            if (Result == ScreenDisplayResult.CommandPressed)
            {
                return string.Format("Form response message with result {0} ({1}).", Result, ButtonPressed);
            }
            else if (Result == ScreenDisplayResult.SelectedItem)
            {
                return string.Format("Form response message with result {0} (item: {1}).", Result, SelectedItemIndex);
            }
            else if (Result == ScreenDisplayResult.EnteredValue)
            {
                return string.Format("Form response message with result {0} and entered value '{1}'.", Result, EnteredValue);
            }
            else if (Result == ScreenDisplayResult.AdditionalInfo)
            {
                return string.Format("Form response message with result {0} and additional info '{1}'.", Result, AdditionalInfo);
            }

            // For any other result, the raw field 3 text is shown when present. With field 3 "abc"
            // the output is "Form response message with result X and additional info abc.", with
            // no quotes.
            if (string.IsNullOrEmpty(_value))
            {
                return string.Format("Form response message with result {0}.", Result);
            }
            else
            {
                return string.Format("Form response message with result {0} and additional info {1}.", Result, _value);
            }
        }

        #endregion
    }

    #endregion

    #region --- ePayCommandResponse : ePayResponseBaseEx ---

    /// <summary>
    /// Generic command result. CommandResponse holds the full raw message text of whatever response
    /// came back, error or not.
    /// </summary>
    public class ePayCommandResponse : ePayResponseBaseEx
    {
        #region --- Properties ---

        public string CommandResponse { get; internal set; }

        #endregion

        #region --- Constructors ---

        /// <summary>
        /// Reads ActualMessage, the unsplit string kept by ePayResponseBase.Decode; for a locally
        /// built error it is null.
        /// </summary>
        internal ePayCommandResponse(IePayResponse rsp)
            :
                base(rsp)
        {
            // V11.0 SuperParams handling
            // Copy the response message to CommandResponse property.
            CommandResponse = rsp.ActualMessage;
        }

        #endregion
    }

    #endregion

    #region --- ePayGetDeviceInfoRsp : ePayResponseBaseEx ---

    /// <summary>
    /// Result of a device-info request. Details is set only when the response is an
    /// ePayGetDeviceInfoRspMsg.
    /// </summary>
    public class ePayGetDeviceInfoRsp : ePayResponseBaseEx
    {
        private const string _name = "ePayInterface";

        public ePayGetDeviceInfoRspMsg Details { get; private set; }

        #region --- Construction / Destruction ---

        public ePayGetDeviceInfoRsp(IePayResponse rsp)
            :
                base(rsp)
        {
            // The type test keeps Details null for other responses, so the ToString below depends
            // on the error state to pick a branch.
            if (rsp is ePayGetDeviceInfoRspMsg)
            {
                Details = rsp as ePayGetDeviceInfoRspMsg;
            }
        }

        #endregion

        #region --- Methods ---

        public override string ToString()
        {
            if (HasErrorOccured == true) { return ErrorMessage.ToString(); }
            else { return Details.ToString(); }
        }

        /// <summary>
        /// force true gives CommunicationDisconnected (-3) and false gives CommunicationError (-1),
        /// wrapped like any other response.
        /// </summary>
        internal static ePayGetDeviceInfoRsp CommunicationFailure(bool force)
        {
            return new ePayGetDeviceInfoRsp(new ePayErrorMsg((int)(force ? ePayErrorMsg.ErrorReason.CommunicationDisconnected : ePayErrorMsg.ErrorReason.CommunicationError)));
        }

        #endregion
    }

    #endregion

    #region --- ePayGetDeviceInfoRspMsg : ePayResponseBase ---

    /// <summary>
    /// Device-info reply with five positional fields, 1 to 5, read without length checks.
    /// </summary>
    public sealed class ePayGetDeviceInfoRspMsg : ePayResponseBase
    {
        private const string _name = "ePayInterface";

        #region --- Properties ---

        public string DeviceSerialNumber { get; internal set; }

        public string TerminalModelName { get; internal set; }

        public string ePayProcessorVersion { get; internal set; }

        public string ePayEmbeddedVersion { get; internal set; }

        public string TerminalConfigNames { get; internal set; }

        #endregion

        #region --- Construction / Destruction ---

        public ePayGetDeviceInfoRspMsg() : base(true, false)
        {
        }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// A message with fewer than six fields throws IndexOutOfRangeException here.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            DeviceSerialNumber = msgParts[1];
            TerminalModelName = msgParts[2];
            ePayProcessorVersion = msgParts[3];
            ePayEmbeddedVersion = msgParts[4];
            TerminalConfigNames = msgParts[5];
        }

        /// <summary>
        /// Prints one labelled value per line. The comma-separated config names are put on separate
        /// tab-indented lines, so "A,B" becomes a tab, A, a newline, a tab, and B.
        /// </summary>
        public override string ToString()
        {
            return string.Format("DeviceSerialNumber: {0} {1} TerminalModelName: {2} {1} ePayProcessorVersion: {3} {1} ePayEmbeddedVersion: {4} {1} TerminalConfigNames: {1}{5}",
                                DeviceSerialNumber, Environment.NewLine, TerminalModelName, ePayProcessorVersion, ePayEmbeddedVersion, "\t" + TerminalConfigNames.Replace(",", Environment.NewLine + "\t"));
        }

        #endregion
    }

    #endregion

    #region --- ePayGetTransactionDetailsResponse : ePayResponseBaseEx ---

    /// <summary>
    /// Result of a transaction-details query. Details is set only for an
    /// ePayGetTransactionDetailsResponseMsg.
    /// </summary>
    public sealed class ePayGetTransactionDetailsResponse : ePayResponseBaseEx
    {
        private const string _name = "ePayInterface";

        public ePayGetTransactionDetailsResponseMsg Details { get; private set; }

        #region --- Construction / Destruction ---

        internal ePayGetTransactionDetailsResponse(IePayResponse rsp)
            :
                base(rsp)
        {
            if (rsp is ePayGetTransactionDetailsResponseMsg)
            {
                Details = rsp as ePayGetTransactionDetailsResponseMsg;
            }
        }

        #endregion

        #region --- Methods ---

        public override string ToString()
        {
            if (HasErrorOccured) return ErrorMessage.ToString();
            else return Details.ToString();
        }

        /// <summary>
        /// Same failure mapping as the other wrappers: force picks -3, otherwise -1.
        /// </summary>
        internal static ePayGetTransactionDetailsResponse CommunicationFailure(bool force)
        {
            return new ePayGetTransactionDetailsResponse(new ePayErrorMsg((int)(force ? ePayErrorMsg.ErrorReason.CommunicationDisconnected : ePayErrorMsg.ErrorReason.CommunicationError)));
        }

        #endregion
    }

    #endregion

    #region --- ePayGetTransactionDetailsResponseMsg : ePayResponseBase ---

    /// <summary>
    /// Transaction-details reply. Field 1 is the terminal id, field 2 is a Base64-wrapped
    /// transaction message, and the optional field 3 is a numeric confirm state.
    /// </summary>
    public sealed class ePayGetTransactionDetailsResponseMsg : ePayResponseBase
    {
        private const string _name = "ePayInterface";

        #region --- Properties ---

        public string TerminalId { get; internal set; }

        public string TransactionDetail_B64 { get; internal set; }

        public string TransactionDetail_Raw { get; internal set; }

        public ePayTrRsp TransactionDetails { get; internal set; }

        public TransactionConfirmState ConfirmState { get; internal set; }

        #endregion

        #region --- Construction / Destruction ---

        public ePayGetTransactionDetailsResponseMsg() : base(true, false)
        {
        }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// Fields 1 and 2 are indexed without length checks.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalId = msgParts[1];

            TransactionDetail_B64 = msgParts[2];

            // An empty field 2 leaves both TransactionDetail_Raw and TransactionDetails null.
            if (!string.IsNullOrEmpty(TransactionDetail_B64))
            {
                TransactionDetail_Raw = Encoding.UTF8.GetString(Convert.FromBase64String(TransactionDetail_B64));

                // Unlike ePayErrorMsg, there is no try here. Base64, decoding or cast failures
                // throw out of DecodeInternal.
                TransactionDetails = (ePayTrRsp)Factory.Decode(TransactionDetail_Raw);
            }

            // Reset to Unknown first, so a missing or non-numeric field 3 leaves that value rather
            // than the enum default.
            ConfirmState = TransactionConfirmState.Unknown;

            int confirmStateValue;
            if (msgParts.Length > 3 && int.TryParse(msgParts[3], out confirmStateValue) == true)
            {
                // Any integer is cast, including values with no named TransactionConfirmState
                // member.
                ConfirmState = (TransactionConfirmState)confirmStateValue;
            }
        }

        #endregion
    }

    #endregion

    #region --- ePayMokAccountQueryResponse ---

    /// <summary>
    /// Result of an account query. Details is set only for an ePayMokAccountQueryResponseMsg.
    /// </summary>
    public sealed class ePayMokAccountQueryResponse : ePayResponseBaseEx
    {
        private const string _name = "ePayInterface";

        public ePayMokAccountQueryResponseMsg Details { get; private set; }

        internal ePayMokAccountQueryResponse(IePayResponse rsp) : base(rsp)
        {
            if (rsp is ePayMokAccountQueryResponseMsg)
            {
                Details = rsp as ePayMokAccountQueryResponseMsg;
            }
        }

        public override string ToString()
        {
            if (HasErrorOccured == true) { return ErrorMessage.ToString(); }
            else { return Details.ToString(); }
        }


        /// <summary>
        /// Same failure mapping: force picks CommunicationDisconnected, otherwise
        /// CommunicationError.
        /// </summary>
        internal static ePayMokAccountQueryResponse CommunicationFailure(bool force)
        {
            return new ePayMokAccountQueryResponse(new ePayErrorMsg((int)(force ? ePayErrorMsg.ErrorReason.CommunicationDisconnected : ePayErrorMsg.ErrorReason.CommunicationError)));
        }
    }

    #endregion

    #region --- ePayMokAccountQueryResponseMsg ---

    /// <summary>
    /// Account-query reply with terminal name, Pan and PanToken in fields 1 to 3.
    /// </summary>
    public sealed class ePayMokAccountQueryResponseMsg : ePayResponseBase
    {
        private const string _name = "ePayInterface";

        #region --- Properties ---

        public string TerminalName { get; internal set; }

        public string Pan { get; internal set; }

        public string PanToken { get; internal set; }

        #endregion

        #region --- Construction / Destruction ---

        public ePayMokAccountQueryResponseMsg() : base(true, false)
        {
        }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// Reads three fixed positions with no length check, so at least four fields are needed.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalName = msgParts[1];
            Pan = msgParts[2];
            PanToken = msgParts[3];
        }

        #endregion
    }

    #endregion

    #region --- ePayPrintResponse : ePayResponseBaseEx ---

    /// <summary>
    /// Result of a print request. Details is set only for an ePayPrintResponseMsg.
    /// </summary>
    public sealed class ePayPrintResponse : ePayResponseBaseEx
    {
        private const string _name = "ePayInterface";

        public ePayPrintResponseMsg Details { get; private set; }

        #region --- Construction / Destruction ---

        internal ePayPrintResponse(IePayResponse rsp) : base(rsp)
        {
            if (rsp is ePayPrintResponseMsg)
            {
                Details = rsp as ePayPrintResponseMsg;
            }
        }

        #endregion

        #region --- Methods ---

        public override string ToString()
        {
            if (HasErrorOccured == true) { return ErrorMessage.ToString(); }
            else { return Details.ToString(); }
        }

        /// <summary>
        /// Same failure mapping as the other wrappers.
        /// </summary>
        internal static ePayPrintResponse CommunicationFailure(bool force)
        {
            return new ePayPrintResponse(new ePayErrorMsg((int)(force ? ePayErrorMsg.ErrorReason.CommunicationDisconnected : ePayErrorMsg.ErrorReason.CommunicationError)));
        }

        #endregion
    }

    #endregion

    #region --- ePayPrintResponseMsg : ePayResponseBase ---

    /// <summary>
    /// Print reply: terminal id in field 1 and a numeric result in field 2.
    /// </summary>
    public sealed class ePayPrintResponseMsg : ePayResponseBase
    {
        /// <summary>
        /// Only value 1 is named. Other integers still cast into Result and print as numbers.
        /// </summary>
        public enum _Result
        {
            Success = 1
        }

        private const string _name = "ePayInterface";

        #region --- Properties ---

        public string TerminalId { get; internal set; }

        public _Result Result { get; internal set; }

        #endregion

        #region --- Construction / Destruction ---

        public ePayPrintResponseMsg() : base(true, false)
        {

        }

        #endregion

        #region --- Methods ---

        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalId = msgParts[1];

            // int.Parse throws on a non-numeric field 2.
            Result = (_Result)int.Parse(msgParts[2]);
        }

        #endregion
    }

    #endregion

    #region --- ePayReadLoyaltyCardResponse : ePayResponseBaseEx ---

    /// <summary>
    /// Result of a loyalty-card read. Details is set only for an ePayReadLoyaltyCardResponseMsg.
    /// </summary>
    public sealed class ePayReadLoyaltyCardResponse : ePayResponseBaseEx
    {
        private const string _name = "ePayInterface";

        public ePayReadLoyaltyCardResponseMsg Details { get; private set; }

        #region --- Construction / Destruction ---

        internal ePayReadLoyaltyCardResponse(IePayResponse rsp)
            :
                base(rsp)
        {
            if (rsp is ePayReadLoyaltyCardResponseMsg)
            {
                Details = rsp as ePayReadLoyaltyCardResponseMsg;
            }
        }

        #endregion

        #region --- Methods ---

        public override string ToString()
        {
            if (HasErrorOccured == true) { return ErrorMessage.ToString(); }
            else { return Details.ToString(); }
        }

        /// <summary>
        /// Same failure mapping as the other wrappers.
        /// </summary>
        internal static ePayReadLoyaltyCardResponse CommunicationFailure(bool force)
        {
            return new ePayReadLoyaltyCardResponse(new ePayErrorMsg((int)(force ? ePayErrorMsg.ErrorReason.CommunicationDisconnected : ePayErrorMsg.ErrorReason.CommunicationError)));
        }

        #endregion
    }

    #endregion

    #region --- ePayReadLoyaltyCardResponseMsg : ePayResponseBase ---

    /// <summary>
    /// Adds CardData from field 2 to the shared fields that ePaySolnenorBaseResponseMsg reads.
    /// </summary>
    public class ePayReadLoyaltyCardResponseMsg : ePaySolnenorBaseResponseMsg
    {
        private const string _name = "ePayInterface";

        #region --- Properties ---

        public string CardData { get; internal set; }

        #endregion

        #region --- Construction / Destruction ---

        public ePayReadLoyaltyCardResponseMsg()
        {

        }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// The base call fills fields 1 and 3 to 7. Field 2 is left to each subclass, and here it
        /// holds the card data.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            base.DecodeInternal(msgParts);

            if (msgParts.Length > 2) { CardData = msgParts[2]; }
        }

        #endregion
    }

    #endregion

    #region --- ePaySolnenorBalanceInquiryResponse : ePayResponseBaseEx ---

    /// <summary>
    /// Result of a balance inquiry. Details is set only for an
    /// ePaySolnenorBalanceInquiryResponseMsg.
    /// </summary>
    public sealed class ePaySolnenorBalanceInquiryResponse : ePayResponseBaseEx
    {
        private const string _name = "ePayInterface";

        public ePaySolnenorBalanceInquiryResponseMsg Details { get; private set; }

        #region --- Construction / Destruction ---

        internal ePaySolnenorBalanceInquiryResponse(IePayResponse rsp) : base(rsp)
        {
            if (rsp is ePaySolnenorBalanceInquiryResponseMsg)
            {
                Details = rsp as ePaySolnenorBalanceInquiryResponseMsg;
            }
        }

        #endregion

        #region --- Methods ---

        public override string ToString()
        {
            if (HasErrorOccured == true) { return ErrorMessage.ToString(); }
            else { return Details.ToString(); }
        }

        /// <summary>
        /// Same failure mapping as the other wrappers.
        /// </summary>
        internal static ePaySolnenorBalanceInquiryResponse CommunicationFailure(bool force)
        {
            return new ePaySolnenorBalanceInquiryResponse(new ePayErrorMsg((int)(force ? ePayErrorMsg.ErrorReason.CommunicationDisconnected : ePayErrorMsg.ErrorReason.CommunicationError)));
        }

        #endregion
    }


    /// <summary>
    /// Balance-inquiry reply. Field 2 is a numeric inquiry result, and the shared card fields come
    /// from the base class.
    /// </summary>
    public class ePaySolnenorBalanceInquiryResponseMsg : ePaySolnenorBaseResponseMsg
    {
        /// <summary>
        /// Named result codes for field 2. Values absent from this list, such as 2, still cast and
        /// print as numbers.
        /// </summary>
        public enum _InquiryResult
        {
            Error = 0,
            OK = 1,
            NotSameCard = 3,
            Timeout = 5,
            NoIdentification = 7,
            EmptyCard = 8,
            CrcError = 10,
            UserCancel = 12,
            UnrecognizedCard = 13,
        }

        private const string _name = "ePayInterface";

        #region --- Properties ---

        /// <summary>
        /// Stays 0 when field 2 is missing or not an integer, and 0 decodes as Error.
        /// </summary>
        public int InquiryResult { get; internal set; }

        /// <summary>
        /// Cast on each read with no range check.
        /// </summary>
        public _InquiryResult InquiryResultDecoded { get { return (_InquiryResult)InquiryResult; } }

        #endregion

        #region --- Construction / Destruction ---

        public ePaySolnenorBalanceInquiryResponseMsg()
        {

        }

        #endregion

        #region --- Methods ---

        protected override void DecodeInternal(string[] msgParts)
        {
            base.DecodeInternal(msgParts);

            int temp;
            // TryParse means a bad field 2 is silent. "8" gives InquiryResult 8, which decodes as
            // EmptyCard.
            if (msgParts.Length > 2 && int.TryParse(msgParts[2], out temp) == true)
            {
                InquiryResult = temp;
            }
        }

        #endregion
    }

    #endregion

    #region --- ePaySolnenorBalanceModifyResponse : ePayResponseBaseEx ---

    /// <summary>
    /// Result of a balance modification. Details is set only for an
    /// ePaySolnenorBalanceModifyResponseMsg.
    /// </summary>
    public sealed class ePaySolnenorBalanceModifyResponse : ePayResponseBaseEx
    {
        private const string _name = "ePayInterface";

        public ePaySolnenorBalanceModifyResponseMsg Details { get; private set; }

        #region --- Construction / Destruction ---

        internal ePaySolnenorBalanceModifyResponse(IePayResponse rsp) : base(rsp)
        {
            if (rsp is ePaySolnenorBalanceModifyResponseMsg)
            {
                Details = rsp as ePaySolnenorBalanceModifyResponseMsg;
            }
        }

        #endregion

        #region --- Methods ---

        public override string ToString()
        {
            if (HasErrorOccured == true) { return ErrorMessage.ToString(); }
            else { return Details.ToString(); }
        }

        /// <summary>
        /// Same failure mapping as the other wrappers.
        /// </summary>
        internal static ePaySolnenorBalanceModifyResponse CommunicationFailure(bool force)
        {
            return new ePaySolnenorBalanceModifyResponse(new ePayErrorMsg((int)(force ? ePayErrorMsg.ErrorReason.CommunicationDisconnected : ePayErrorMsg.ErrorReason.CommunicationError)));
        }

        #endregion
    }


    /// <summary>
    /// Balance-modify reply with a numeric result in field 2. The overwrite and reset-card messages
    /// derive from it and reuse this decoding unchanged.
    /// </summary>
    public class ePaySolnenorBalanceModifyResponseMsg : ePaySolnenorBaseResponseMsg
    {
        /// <summary>
        /// Named modify results. A value such as 3 has no member and prints as a number.
        /// </summary>
        public enum _ModifyResult
        {
            Error = 0,
            OK = 1,
            Timeout = 5,
            NoIdentification = 7,
            RetryRequested = 9,
            UserCancel = 12,
        }



        private const string _name = "ePayInterface";

        #region --- Properties ---

        /// <summary>
        /// Stays 0, which decodes as Error, when field 2 is missing or non-numeric.
        /// </summary>
        public int ModifyResult { get; internal set; }

        public _ModifyResult ModifyResultDecoded { get { return (_ModifyResult)ModifyResult; } }

        #endregion

        #region --- Construction / Destruction ---

        public ePaySolnenorBalanceModifyResponseMsg()
        {

        }
        #endregion

        #region --- Methods ---

        protected override void DecodeInternal(string[] msgParts)
        {
            base.DecodeInternal(msgParts);

            int temp;
            // "9" gives ModifyResult 9, which ModifyResultDecoded reports as RetryRequested.
            if (msgParts.Length > 2 && int.TryParse(msgParts[2], out temp) == true)
            {
                ModifyResult = temp;
            }
        }

        #endregion
    }

    #endregion

    #region --- ePaySolnenorBaseResponseMsg ---

    /// <summary>
    /// Shared decoding for the card replies: terminal name in field 1, Cuid in 3, Balance in 4,
    /// EcrData in 5, log in 6 and card payload in 7. Field 2 is left to the subclasses.
    /// </summary>
    public abstract class ePaySolnenorBaseResponseMsg : ePayResponseBase
    {
        public ePaySolnenorBaseResponseMsg() : base(true, false)
        {
        }

        #region --- Operating Properties ---

        public string TerminalName { get; internal set; }

        public string Cuid { get; internal set; }

        /// <summary>
        /// Stays 0 when field 4 is missing or non-numeric, so zero cannot be told apart from
        /// absent.
        /// </summary>
        public int Balance { get; internal set; }

        public int EcrData { get; internal set; }

        public string RawLog { get; internal set; }

        public List<string> Log { get; internal set; }

        public string CardPayload { get; internal set; }

        #endregion

        /// <summary>
        /// Only field 1 is required. Every later field is read only if present, and the numeric
        /// ones are parsed with TryParse.
        /// </summary>
        protected override void DecodeInternal(string[] msgParts)
        {
            TerminalName = msgParts[1];

            if (msgParts.Length > 3) { Cuid = msgParts[3]; }

            int temp;
            // The same temp variable serves both numeric fields; each assignment happens only when
            // its own TryParse succeeds.
            if (msgParts.Length > 4 && int.TryParse(msgParts[4], out temp) == true)
            {
                Balance = temp;
            }
            if (msgParts.Length > 5 && int.TryParse(msgParts[5], out temp) == true)
            {
                EcrData = temp;
            }
            if (msgParts.Length > 6) { RawLog = msgParts[6]; }
            // Log stays null when field 6 is missing or empty. Otherwise it is split on ';', so
            // "a;b;" gives the three entries "a", "b" and "".
            if (string.IsNullOrEmpty(RawLog) == false)
            {
                Log = new List<string>(RawLog.Split(';'));
            }
            if (msgParts.Length > 7) { CardPayload = msgParts[7]; }
        }
    }
    #endregion

    #region --- ePaySolnenorOverwriteResponse ---

    /// <summary>
    /// Result of a card overwrite. Details is typed as the balance-modify message but is filled
    /// only from an ePaySolnenorOverwriteResponseMsg.
    /// </summary>
    public sealed class ePaySolnenorOverwriteResponse : ePayResponseBaseEx
    {
        private const string _name = "ePayInterface";

        public ePaySolnenorBalanceModifyResponseMsg Details { get; private set; }

        #region --- Construction / Destruction ---

        internal ePaySolnenorOverwriteResponse(IePayResponse rsp) : base(rsp)
        {
            // The type test is against the overwrite subclass, so a plain balance-modify message
            // leaves Details null.
            if (rsp is ePaySolnenorOverwriteResponseMsg)
            {
                Details = rsp as ePaySolnenorOverwriteResponseMsg;
            }
        }

        #endregion

        #region --- Methods ---

        public override string ToString()
        {
            if (HasErrorOccured == true) { return ErrorMessage.ToString(); }
            else { return Details.ToString(); }
        }

        /// <summary>
        /// Same failure mapping as the other wrappers.
        /// </summary>
        internal static ePaySolnenorOverwriteResponse CommunicationFailure(bool force)
        {
            return new ePaySolnenorOverwriteResponse(new ePayErrorMsg((int)(force ? ePayErrorMsg.ErrorReason.CommunicationDisconnected : ePayErrorMsg.ErrorReason.CommunicationError)));
        }

        #endregion
    }


    /// <summary>
    /// Adds no fields. It exists as its own type so the overwrite wrapper's type test can tell it
    /// apart; decoding is inherited from the balance-modify message.
    /// </summary>
    public class ePaySolnenorOverwriteResponseMsg : ePaySolnenorBalanceModifyResponseMsg
    {
        public ePaySolnenorOverwriteResponseMsg()
        {

        }
    }

    #endregion

    #region --- ePaySolnenorResetCardResponse ---

    /// <summary>
    /// Result of a card reset. Details is filled only from an ePaySolnenorResetCardResponseMsg and
    /// is exposed through the balance-modify type.
    /// </summary>
    public sealed class ePaySolnenorResetCardResponse : ePayResponseBaseEx
    {
        private const string _name = "ePayInterface";

        public ePaySolnenorBalanceModifyResponseMsg Details { get; private set; }

        #region --- Construction / Destruction ---

        internal ePaySolnenorResetCardResponse(IePayResponse rsp) : base(rsp)
        {
            if (rsp is ePaySolnenorResetCardResponseMsg)
            {
                Details = rsp as ePaySolnenorResetCardResponseMsg;
            }
        }

        #endregion

        #region --- Methods ---

        public override string ToString()
        {
            if (HasErrorOccured == true) { return ErrorMessage.ToString(); }
            else { return Details.ToString(); }
        }

        /// <summary>
        /// Same failure mapping as the other wrappers.
        /// </summary>
        internal static ePaySolnenorResetCardResponse CommunicationFailure(bool force)
        {
            return new ePaySolnenorResetCardResponse(new ePayErrorMsg((int)(force ? ePayErrorMsg.ErrorReason.CommunicationDisconnected : ePayErrorMsg.ErrorReason.CommunicationError)));
        }

        #endregion
    }


    /// <summary>
    /// Adds no fields. It is a separate type for the reset wrapper's type test, with decoding
    /// inherited unchanged.
    /// </summary>
    public class ePaySolnenorResetCardResponseMsg : ePaySolnenorBalanceModifyResponseMsg
    {
        public ePaySolnenorResetCardResponseMsg()
        {

        }
    }



    #endregion

    #region --- ePayResponseBase ---

    /// <summary>
    /// Base of every decoded message. Decode keeps the raw string and its split fields, then calls
    /// the subclass's DecodeInternal. Before Decode runs, ActualMessage and ActualMessageFields are
    /// null.
    /// </summary>
    public abstract class ePayResponseBase : IePayResponse
    {
        #region --- Properties ---

        public string ActualMessage { get; private set; }

        /// <summary>
        /// Same fields that DecodeInternal receives, kept as a list for GetFieldValue.
        /// </summary>
        public List<string> ActualMessageFields { get; private set; }

        /// <summary>
        /// Set only by the constructor. Every message class in this file passes true.
        /// </summary>
        public bool IsTerminatingMessage { get; private set; }

        public bool IsAsyncMessage { get; private set; }


        #endregion

        #region --- Methods ---

        /// <summary>
        /// Takes a one-based index. For "eP|DE|1001", GetFieldValue(1) returns "eP" and
        /// GetFieldValue(3) returns "1001", while 0 or 4 return null instead of throwing.
        /// </summary>
        public string GetFieldValue(int index)
        {
            // Converts the one-based index to the zero-based list position before the range check.
            index--;
            if (index < 0 || index > ActualMessageFields.Count - 1) { return null; }
            else { return ActualMessageFields[index]; }
        }

        #endregion

        #region --- Construction / Destruction ---

        /// <summary>
        /// Internal, so only classes in this assembly can derive message types. The flags cannot
        /// change after construction.
        /// </summary>
        internal ePayResponseBase(bool isTerminating, bool isAsync)
        {
            IsTerminatingMessage = isTerminating;
            IsAsyncMessage = isAsync;
        }

        #endregion

        #region --- Methods ---

        /// <summary>
        /// Split has no escaping, so a field value containing '|' becomes several fields. Empty
        /// segments are kept, so positions stay fixed: "A||C" gives three fields with an empty
        /// middle one.
        /// </summary>
        public void Decode(string msg)
        {
            ActualMessage = msg;

            string[] parts = msg.Split('|');
            ActualMessageFields = new List<string>(parts);

            // Runs last, so subclasses can rely on ActualMessage and ActualMessageFields already
            // being set.
            DecodeInternal(parts);
        }

        /// <summary>
        /// Receives the split fields with index 0 being the text before the first '|'.
        /// Implementations read from index 1 onward.
        /// </summary>
        protected abstract void DecodeInternal(string[] msgParts);

        #endregion
    }

    #endregion

}
