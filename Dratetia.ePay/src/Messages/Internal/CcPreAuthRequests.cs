/*
 * Encodes pre-authorisation and completion requests on the same pipe-separated layout as the
 * payment requests, with the language in field 8, the payload in 13 and the custom data in 17.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class PreAuthorizeReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public int Amount { get; set; }
        public string TerminalLanguage { get; set; }
        public string CustomEcrPayload { get; set; }
        public string Restrictions { get; set; }
        public string GracePeriod { get; set; }
        public string CustomEcrRequestData { get; set; }

        /// <summary>
        /// Virtual so that ZalnoDexPreAuthorizeReq can replace the whole line rather than extend
        /// it.
        /// </summary>
        public virtual string Encode()
        {
            return $"{TerminalName}|012||{Amount}|||||{TerminalLanguage}||||{Restrictions}|{CustomEcrPayload}|{GracePeriod}|||{CustomEcrRequestData}";
        }
    }

    internal class ZalnoDexPreAuthorizeReq : PreAuthorizeReq
    {
        public string Pan { get; set; }

        public override string Encode()
        {
            // The line ends at the language in field 8 and carries the PAN in field 6. The
            // inherited Restrictions, payload, grace period and custom data are not written.
            return $"{TerminalName}|017||{Amount}|||{Pan}||{TerminalLanguage}";
        }
    }

    internal class CompletionReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public int OriginalAmount { get; set; }
        public string TerminalLanguage { get; set; }
        public bool Accept { get; set; }
        public int InvoiceNumber { get; set; }
        public int ActualAmount { get; set; }
        public string CustomEcrPayload { get; set; }
        public string CustomEcrRequestData { get; set; }

        public string Encode()
        {
            // Accept is sent as 1 or 0 in field 7, just before the language.
            return $"{TerminalName}|013|{InvoiceNumber}|{OriginalAmount}|{ActualAmount}|||{(Accept ? "1" : "0")}|{TerminalLanguage}|||||{CustomEcrPayload}||||{CustomEcrRequestData}";
        }
    }

    internal class CTCompletionReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public string TerminalLanguage { get; set; }
        public int FinalAmount { get; set; }
        public string OriginalReferenceNumber { get; set; }

        public string Encode()
        {
            // The final amount sits in field 4 rather than field 3, and OriginalReferenceNumber
            // sits in field 11; the line ends with two empty fields.
            return $"{TerminalName}|019|||{FinalAmount}||||{TerminalLanguage}|||{OriginalReferenceNumber}||";
        }
    }
}
