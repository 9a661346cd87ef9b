/*
 * Encodes the card payment requests as pipe-separated lines that share field positions. Counting
 * the terminal name as field 0, field 1 holds the transaction code, 3 the amount, 8 the terminal
 * language, 13 the custom payload and 17 the custom request data, and empty pipes pad the unused
 * slots. Null strings and null nullable numbers become empty fields through string interpolation.
 * Void and voice authorisation also use fields 2 to 4 for their invoice-based values.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class SaleReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public int Amount { get; set; }
        public string TerminalLanguage { get; set; }
        public string Installments { get; set; }
        public string Restrictions { get; set; }
        public string CustomEcrPayload { get; set; }
        public string GracePeriod { get; set; }
        public int? CashbackAmount { get; set; }
        public string Tip { get; set; }
        public string CustomEcrRequestData { get; set; }

        /// <summary>
        /// Defaults to the sale code 010. SaleWithCashbackReq swaps in 020 and keeps the same
        /// layout, including CashbackAmount in field 15, which stays empty when null.
        /// </summary>
        internal string TransactionTypeIdentifier { get; set; } = "010";
        public string Encode()
        {
            return $"{TerminalName}|{TransactionTypeIdentifier}||{Amount}|||||{TerminalLanguage}||{Installments}||{Restrictions}|{CustomEcrPayload}|{GracePeriod}|{CashbackAmount}|{Tip}|{CustomEcrRequestData}";
        }
    }

    internal class SaleWithCashbackReq : SaleReq
    {
        public SaleWithCashbackReq()
        {
            TransactionTypeIdentifier = "020";
        }
    }

    /// <summary>
    /// Same layout as the balance inquiry, but with code 015 and the amount in field 3.
    /// </summary>
    internal class RbicaReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public int Amount { get; set; }
        public string TerminalLanguage { get; set; }
        public string CustomEcrPayload { get; set; }
        public string CustomEcrRequestData { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|015||{Amount}|||||{TerminalLanguage}|||||{CustomEcrPayload}||||{CustomEcrRequestData}";
        }
    }

    internal class RbicaInquiryReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public string TerminalLanguage { get; set; }
        public string CustomEcrPayload { get; set; }
        public string CustomEcrRequestData { get; set; }

        public string Encode()
        {
            // The amount slot is fixed to 0 rather than taken from a property.
            return $"{TerminalName}|016||0|||||{TerminalLanguage}|||||{CustomEcrPayload}||||{CustomEcrRequestData}";
        }
    }

    internal class RefundReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public int Amount { get; set; }
        public string TerminalLanguage { get; set; }
        public string OriginalReferenceNumber { get; set; }
        public string CustomEcrPayload { get; set; }
        public string CustomEcrRequestData { get; set; }

        public string Encode()
        {
            // OriginalReferenceNumber goes into field 11, between the language and the payload.
            return $"{TerminalName}|011||{Amount}|||||{TerminalLanguage}|||{OriginalReferenceNumber}||{CustomEcrPayload}||||{CustomEcrRequestData}";
        }
    }

    internal class VoidReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public int OriginalAmount { get; set; }
        public string TerminalLanguage { get; set; }
        public int InvoiceNumber { get; set; }
        public int ActualAmount { get; set; }
        public string CustomEcrPayload { get; set; }
        public string CustomEcrRequestData { get; set; }
        

        public string Encode()
        {
            // Fields 2, 3 and 4 carry the invoice number, original amount and actual amount;
            // invoice 7 with amounts 1000 and 800 gives a line starting T|014|7|1000|800|.
            return $"{TerminalName}|014|{InvoiceNumber}|{OriginalAmount}|{ActualAmount}||||{TerminalLanguage}|||||{CustomEcrPayload}||||{CustomEcrRequestData}";
        }
    }

    internal class VoiceAuthReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public int InvoiceNumber { get; set; }
        public string ApprovalCode { get; set; }
        public bool Approved { get; set; }

        public string Encode()
        {
            // Approved is written as 1 or 0 in field 4, followed by four empty fields from the
            // trailing pipes.
            return $"{TerminalName}|032|{InvoiceNumber}|{ApprovalCode}|{(Approved ? 1 : 0)}||||";
        }
    }
}
