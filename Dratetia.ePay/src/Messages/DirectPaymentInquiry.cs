/*
 * Returns details of a payment looked up directly on the terminal.
 * ePayDirectPaymentInquiryResponseMsg keeps the terminal ID and a Base64 field, decodes that field
 * to UTF-8 text and passes the text to Factory.Decode, which yields a transaction response.
 * ePayDirectPaymentInquiryResponse sets Details only when the reply is that message type.
 */
using Dratetia.ePay.Messages.Internal;
using System;

namespace Dratetia.ePay.Messages
{
    public sealed class ePayDirectPaymentInquiryResponse : ePayResponseBaseEx
    {
        private const String _name = "ePayInterface";
        public ePayDirectPaymentInquiryResponseMsg Details { get; private set; }

        internal ePayDirectPaymentInquiryResponse(IePayResponse rsp)
            : base(rsp)
        {
            this.Details = rsp is Messages.ePayDirectPaymentInquiryResponseMsg ? rsp as Messages.ePayDirectPaymentInquiryResponseMsg : null;
        }

        public override string ToString()
        {
            if (this.HasErrorOccured)
            {
                return this.ErrorMessage.ToString();
            }

            return this.Details.ToString();
        }

        internal static ePayDirectPaymentInquiryResponse CommunicationFailure(Boolean force)
        {
            return new ePayDirectPaymentInquiryResponse(new ePayErrorMsg(
                force ? (int)ePayErrorMsg.ErrorReason.CommunicationDisconnected : (int)ePayErrorMsg.ErrorReason.CommunicationError,
                null));
        }
    }

    public sealed class ePayDirectPaymentInquiryResponseMsg : ePayResponseBase
    {
        private const String _name = "ePayInterface";
        public String TerminalId { get; internal set; }
        public String TransactionDetail_B64 { get; internal set; }
        public String TransactionDetail_Raw { get; internal set; }

        public ePayTrRsp TransactionDetails { get; internal set; }

        public ePayDirectPaymentInquiryResponseMsg() : base(true, false) { }

        protected override void DecodeInternal(string[] msgParts)
        {
            this.TerminalId = msgParts[1];
            this.TransactionDetail_B64 = msgParts[2];

            // An empty or missing field leaves TransactionDetail_Raw and TransactionDetails null,
            // so callers must check them before use.
            if(!string.IsNullOrEmpty(this.TransactionDetail_B64))
            {
                // For example, a field of "QUJD" becomes the raw text "ABC". Text that is not
                // valid Base64 makes FromBase64String throw FormatException.
                this.TransactionDetail_Raw = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(this.TransactionDetail_B64));
                // The direct cast throws InvalidCastException if the factory returns a message
                // other than ePayTrRsp.
                this.TransactionDetails = (ePayTrRsp)Factory.Decode(this.TransactionDetail_Raw);
            }
        }
    }
}
