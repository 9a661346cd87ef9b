/*
 * Builds the balance-inquiry request as a pipe-separated line with code 021. Counting the terminal
 * name as field 0, the terminal language lands in field 8, the custom payload in 13 and the custom
 * request data in 17.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class BalanceInquiryReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public string TerminalLanguage { get; set; }
        public string CustomEcrPayload { get; set; }
        public string CustomEcrRequestData { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|021|||||||{TerminalLanguage}|||||{CustomEcrPayload}||||{CustomEcrRequestData}";
        }
    }
}
