using Dratetia.ePay.Messages;
using System;

namespace Dratetia.ePay
{
    /// <summary>
    /// When the IPayDevice issues this event, the previous Payment transaction apparently did not respond.
    /// </summary>
    public class WaitingConfirmEventArgs : EventArgs
    {
        /// <summary>
        /// The callback's choice for an unconfirmed transaction. The enum's default value is
        /// DoNothing, so a handler that leaves ResolveWith unset keeps the transaction waiting.
        /// </summary>
        public enum ResolvingAction
        {
            /// <summary>
            /// Do nothing. Transaction remains in WaitingConfirmation state.
            /// </summary>
            DoNothing,

            /// <summary>
            /// Confirming transaction. Current operation will fail. You must start another operation to check the transaction.
            /// </summary>
            ConfirmTransactionAndRetry,

            /// <summary>
            /// Rejecting transaction (cancel it). Current operation will fail. You must start another operation to check the transaction.
            /// </summary>
            RejectTransactionAndRetry
        }
        /// <summary>
        /// Set by the event handler. Any value other than DoNothing makes the current operation
        /// fail.
        /// </summary>
        public ResolvingAction ResolveWith { get; set; }
        public Object EcrTag { get; set; } //Set by ePayInterface when raising the event.
        public string TerminalName { get; internal set; }
        /// <summary>
        /// The first transaction device found with matched invoice number is resolved. Applies to TRANSACTION_WAITING_CONFIRMATION_EVENT.
        /// </summary>
        public int InvoiceNumber { get; internal set; }
        public bool InTheMiddleOfTransaction { get; internal set; }

        /// <summary>
        /// Details of the pending transaction, as reported by the terminal.
        /// </summary>
        public Messages.ePayTrRsp UnfinishedTransactionDetail { get; internal set; }

    }

    /// <summary>
    /// When the IPayDevice issues this event, the previous Payment transaction apparently did not respond with Completion detail.
    /// </summary>
    public class WaitingCompletionEventArgs : EventArgs
    {
        /// <summary>
        /// The same pattern as the confirmation case. The default value DoNothing leaves the
        /// transaction in WaitingCompletion.
        /// </summary>
        public enum ResolvingAction
        {
            /// <summary>
            /// Do nothing. Transaction remains in WaitingCompletion state.
            /// </summary>
            DoNothing,

            /// <summary>
            /// Confirming transaction. Current operation will fail. You must start another operation to check the transaction.
            /// </summary>
            AcceptTransactionAndRetry,

            /// <summary>
            /// Rejecting transaction. Current operation will fail. You must start another operation to check the transaction.
            /// </summary>
            RejectTransactionAndRetry
        }

        public ResolvingAction ResolveWith { get; set; }
        public Object EcrTag { get; set; } //Set by ePayInterface when raising the event.
        public int ActualAmount { get; set; }

        /// <summary>
        /// The first pinpad found with matched invoice number and in WaitingForCompletion is resolved. Applies to TRANSACTION_WAITING_COMPLETION_EVENT.
        /// </summary>
        public string TerminalName { get; set; }
        public int InvoiceNumber { get; set; }
        /// <summary>
        /// Signals that the completion fields below (ApprovalCode, AuthorizationSequence,
        /// AuthorizedAmount) are filled in.
        /// </summary>
        public bool ResolvingDataPresent { get; set; }
        public string ApprovalCode { get; set; }
        public string AuthorizationSequence { get; set; }
        /// <summary>
        /// Nullable so that a missing authorised amount can be told apart from zero.
        /// </summary>
        public int? AuthorizedAmount { get; set; }

        public bool InTheMiddleOfTransaction { get; set; }
        public Messages.ePayTrRsp UnfinishedTransactionDetail { get; set; }

    }

    /// <summary>
    /// When the IPayDevice issues this event, the previous Payment transaction is waiting for voice authorisation.
    /// </summary>
    public class WaitingVoiceAuthorisationEventArgs : EventArgs
    {
        /// <summary>
        /// The default value DoNothing keeps the transaction waiting for voice authorisation.
        /// </summary>
        public enum ResolvingAction
        {
            /// <summary>
            /// Do nothing. Transaction remains in WaitingVoiceAuthorisation state.
            /// </summary>
            DoNothing,

            /// <summary>
            /// Approve transaction. Current operation will fail. You must start another operation to check the transaction.
            /// </summary>
            ApproveTransactionAndRetry,

            /// <summary>
            /// Decline  transaction. Current operation will fail. You must start another operation to check the transaction.
            /// </summary>
            DeclineTransactionAndRetry
        }

        public ResolvingAction ResolveWith { get; set; }
        public Object EcrTag { get; set; } //Set by ePayInterface when raising the event.
        public int InvoiceNumber { get; set; }
        public string ApprovalCode { get; set; }

        public Messages.ePayTrRsp UnfinishedTransactionDetails { get; set; }

    }

    /// <summary>
    /// Raised when the completion details of a waiting preauthorisation are resolved. The handler
    /// picks Confirm or Reject through ResolveWith, which defaults to DoNothing.
    /// </summary>
    public class ResolvedWaitingCompletionDetailsEventArgs : EventArgs
    {
        public enum ResolvingAction
        {
            DoNothing,
            Confirm,
            Reject
        }
        public string TerminalName { get; set; }
        public int PreauthInvoiceNumber { get; set; } //invoice is used for resolving and must by > 0
        public Object EcrTag { get; set; } //set by ePayInterface when raising the event
        public ePayTransactionResponse CompletionResponse { get; set; }

        public ResolvingAction ResolveWith { get; set; }
    }

    /// <summary>
    /// Raised with the outcome of a voice authorisation. ResolveWith defaults to DoNothing.
    /// </summary>
    public class ResolvedWaitingVoiceAuthorisationDetailsEventArgs : EventArgs
    {
        public enum ResolvingAction
        {
            DoNothing,
            Confirm,
            Reject
        }

        public ePayTransactionResponse VoiceAuthorisationResponse { get; set; }

        public ResolvingAction ResolveWith { get; set; }
        public Object EcrTag { get; set; } //set by ePayInterface when raising the event
    }

    /// <summary>
    /// Reports how a waiting confirmation ended. Every property has an internal setter, so this is
    /// read-only for library users.
    /// </summary>
    public class ResolvedWaitingConfirmDetailsEventArgs : EventArgs
    {
        /// <summary>
        /// Error is the first member, so a result that was never assigned reads as Error.
        /// </summary>
        public enum ActionResult
        {
            /// <summary>
            /// Error stands for unknow situation when the appropriate action was not taken.
            /// </summary>
            Error,
            Confirmed,
            Rejected
        }
        public string TerminalName { get; internal set; }
        public int InvoiceNumber { get; internal set; } //invoice is used for resolving and must by > 0
        public ActionResult Result { get; internal set; }
        public Object EcrTag { get; internal set; } //set by ePayInterface when raising the event
    }
}
