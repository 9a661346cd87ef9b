/*
 * Wraps the terminal's answer to an ECR authentication request. ePayAuthenticateECRResponseMsg
 * fills its terminal ID, result code and auth token from fields 1 to 3 of the split message.
 * ePayAuthenticateECRResponse hands any reply to its base and exposes it as Details only when it
 * is that message type. CommunicationFailure builds the same wrapper around a synthesized error.
 */
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePayAuthenticateECRResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        public ePayAuthenticateECRResponseMsg Details { get; private set; }

        internal ePayAuthenticateECRResponse(IePayResponse rsp)
            : base(rsp)
        {
            // A reply of any other type, such as an ePayErrorMsg, leaves Details null; the type
            // test and the as-cast name the same type.
            this.Details = rsp is Messages.ePayAuthenticateECRResponseMsg ? rsp as Messages.ePayAuthenticateECRResponseMsg : null;
        }

        public override string ToString()
        {
            if (this.HasErrorOccured)
            {
                return this.ErrorMessage.ToString();
            }

            return this.Details.ToString();
        }

        /// <summary>
        /// force chooses the CommunicationDisconnected reason; otherwise CommunicationError is used. The same pattern
        /// appears in every CommunicationFailure.
        /// </summary>
        internal static ePayAuthenticateECRResponse CommunicationFailure(Boolean force)
        {
            return new ePayAuthenticateECRResponse(new ePayErrorMsg(
                force ? (int)ePayErrorMsg.ErrorReason.CommunicationDisconnected : (int)ePayErrorMsg.ErrorReason.CommunicationError,
                null));
        }
    }

    public sealed class ePayAuthenticateECRResponseMsg : ePayResponseBase
    {
        private const String _name = "ePayInterface";
        public String TerminalId { get; internal set; }
        public String TerminalAuthToken { get; internal set; }
        public enum _Result
        {
            Authenticated = 1
        }
        public ePayAuthenticateECRResponseMsg._Result Result { get; internal set; }

        public ePayAuthenticateECRResponseMsg() : base(true, false) { }

        protected override void DecodeInternal(string[] msgParts)
        {
            this.TerminalId = msgParts[1];
            // int.Parse throws FormatException on non-numeric text. The enum cast does not check
            // range, so a field of "2" yields an undefined _Result value instead of an error.
            this.Result = (ePayAuthenticateECRResponseMsg._Result)int.Parse(msgParts[2]);
            this.TerminalAuthToken = msgParts[3];
        }
    }
}
