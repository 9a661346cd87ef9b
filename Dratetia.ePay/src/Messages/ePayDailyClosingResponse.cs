/*
 * Classifies the reply to a daily closing. An ePayErrorMsg becomes ErrorMessage, and an
 * ePayDailyClosingRsp counts as success with no error. Any other type is replaced by an
 * UnexpectedResponseFromePay error and logged as a warning.
 */
using Dratetia.ePay.Messages.Internal;
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePayDailyClosingResponse
    {
        private const String _name = "ePayInterface";

        public Boolean HasErrorOccured
        {
            get { return (this.ErrorMessage != null); }
        }

        public ePayErrorMsg ErrorMessage { get; private set; }

        public IePayResponse ActualResponse { get; private set; }

        internal ePayDailyClosingResponse(IePayResponse rsp)
        {
            if (rsp == null)
                throw new ArgumentNullException("rsp");

            // This is stored before classification, so the original reply stays available even
            // when ErrorMessage holds a synthesized error.
            ActualResponse = rsp;

            if (rsp is ePayErrorMsg)
            {
                ErrorMessage = rsp as ePayErrorMsg;
            }
            else if (!(rsp is ePayDailyClosingRsp))
            {
                ErrorMessage = new ePayErrorMsg((int)ePayErrorMsg.ErrorReason.UnexpectedResponseFromePay, null);
                Logger.Warning(_name, "Unknown response received from ePay. Type: {0}.", rsp.GetType());
            }
        }

        /// <summary>
        /// forced selects CommunicationDisconnected; otherwise CommunicationError is used, with no
        /// extra error data.
        /// </summary>
        internal static ePayDailyClosingResponse CommunicationFailure(Boolean forced)
        {
            return new ePayDailyClosingResponse(new ePayErrorMsg(
                forced ? (int)ePayErrorMsg.ErrorReason.CommunicationDisconnected : (int)ePayErrorMsg.ErrorReason.CommunicationError,
                null));
        }

    }
}
