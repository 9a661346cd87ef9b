/*
 * Reports the terminal's state. ePayCheckTerminalStateMsg takes the terminal ID and a numeric
 * state from the split message. ePayCheckTerminalStateResponse wraps any reply and exposes
 * StateDetails only when the reply is that message type. CommunicationFailure wraps a synthesized
 * ePayErrorMsg when the connection fails.
 */
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePayCheckTerminalStateResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        public ePayCheckTerminalStateMsg StateDetails { get; private set; }

        internal ePayCheckTerminalStateResponse(IePayResponse rsp)
            : base(rsp)
        {
            this.StateDetails = rsp is Messages.ePayCheckTerminalStateMsg ? rsp as Messages.ePayCheckTerminalStateMsg : null;
        }

        public override string ToString()
        {
            if (this.HasErrorOccured)
            {
                return this.ErrorMessage.ToString();
            }

            return this.StateDetails.ToString();
        }

        internal static ePayCheckTerminalStateResponse CommunicationFailure(Boolean force)
        {
            // force true gives CommunicationDisconnected and false gives CommunicationError; no
            // further error data is passed.
            return new ePayCheckTerminalStateResponse(new ePayErrorMsg(
                force ? (int)ePayErrorMsg.ErrorReason.CommunicationDisconnected : (int)ePayErrorMsg.ErrorReason.CommunicationError,
                null));
        }
    }

    public sealed class ePayCheckTerminalStateMsg : ePayResponseBase
    {
        private const String _name = "ePayInterface";
        public String TerminalId { get; internal set; }
        /// <summary>
        /// idle
        /// </summary>
        public enum _State:int
        {
            Idle = 1,
        }
        public _State State { get; internal set; }

        public ePayCheckTerminalStateMsg() : base(true, false) { }

        protected override void DecodeInternal(string[] msgParts)
        {
            this.TerminalId = msgParts[1];
            // Only Idle (1) is named, but the cast keeps any parsed number, so any other value is
            // simply not equal to Idle. Non-numeric text throws FormatException.
            this.State = (ePayCheckTerminalStateMsg._State)int.Parse(msgParts[2]);
        }
    }
}
