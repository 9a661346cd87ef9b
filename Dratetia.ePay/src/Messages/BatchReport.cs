/*
 * Carries a batch report. ePayBatchReportResponseMsg reads the terminal ID and the report text
 * from fields 1 and 2 of the split message. ePayBatchReportResponse exposes that message as
 * Details only when the reply is of that type; otherwise Details stays null and callers go through
 * HasErrorOccured and ErrorMessage.
 */
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePayBatchReportResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";

        public ePayBatchReportResponseMsg Details { get; private set; }

        internal ePayBatchReportResponse(IePayResponse rsp)
            : base(rsp)
        {
            this.Details = rsp is Messages.ePayBatchReportResponseMsg ? rsp as Messages.ePayBatchReportResponseMsg : null;
        }

        public override string ToString()
        {
            // Error replies are rendered through ErrorMessage. Details is read only when no error
            // is reported, since it is null for any reply that is not a batch report message.
            if (this.HasErrorOccured)
            {
                return this.ErrorMessage.ToString();
            }

            return this.Details.ToString();
        }

        internal static ePayBatchReportResponse CommunicationFailure(Boolean force)
        {
            return new ePayBatchReportResponse(new ePayErrorMsg(
                force ? (int)ePayErrorMsg.ErrorReason.CommunicationDisconnected : (int)ePayErrorMsg.ErrorReason.CommunicationError,
                null));
        }
    }

    public sealed class ePayBatchReportResponseMsg : ePayResponseBase
    {
        private const String _name = "ePayInterface";
        public String TerminalId { get; internal set; }
        public String ReportData { get; internal set; }
        public enum _Result
        {
            Success = 1
        }
        public ePayBatchReportResponseMsg() : base(true, false) { }

        protected override void DecodeInternal(string[] msgParts)
        {
            this.TerminalId = msgParts[1];            
            this.ReportData = msgParts[2];
        }
    }
}
