/*
 * Turns a state probe into a ready flag, and only an error reply can mean ready. An error whose
 * reason is AmountInvalid is read as idle and is cleared. Any other error is kept. Any non-error
 * reply is replaced with an UnexpectedResponseFromePay error and logged.
 */
using System;

namespace Dratetia.ePay.Messages
{
    public class ePayCheckStateResponse
    {
        private const String _name = "ePayInterface";

        private readonly bool _isIdle;

        public Boolean HasErrorOccured
        {
            get { return (this.ErrorMessage != null); }
        }

        public ePayErrorMsg ErrorMessage { get; private set; }

        public bool IsReady
        {
            // _isIdle is set only where ErrorMessage is cleared, so IsReady is true exactly when
            // the AmountInvalid branch was taken.
            get { return (this.HasErrorOccured == false && _isIdle); }
        }

        internal ePayCheckStateResponse(IePayResponse rsp)
        {
            _isIdle = false;

            if (rsp is ePayErrorMsg)
            {
                this.ErrorMessage = rsp as ePayErrorMsg;

                if (this.ErrorMessage.Reason == ePayErrorMsg.ErrorReason.AmountInvalid)
                {
                    this.ErrorMessage = null;
                    _isIdle = true;
                }
            }
            else
            {
                this.ErrorMessage = new ePayErrorMsg((int)ePayErrorMsg.ErrorReason.UnexpectedResponseFromePay, null);
                Logger.Warning(_name, "Unknown response received from ePay. Type: {0}.", rsp.GetType());
            }
        }

        internal static ePayCheckStateResponse CommunicationFailure(Boolean force)
        {
            return new ePayCheckStateResponse(new ePayErrorMsg(
                force ? (int)ePayErrorMsg.ErrorReason.CommunicationDisconnected : (int)ePayErrorMsg.ErrorReason.CommunicationError,
                null));
        }
    }
}
