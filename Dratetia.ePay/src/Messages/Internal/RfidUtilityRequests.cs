/*
 * Encodes terminal utility requests: daily closing, state check, reprint, transaction details, ECR
 * authentication, ticket printing, and batch and X reports. Each line is the terminal name, a
 * three-digit code and optional pipe-separated values. Factory maps incoming codes 040, 041, 045,
 * 046, 047 and 051 to response classes.
 */
namespace Dratetia.ePay.Messages.Internal
{
    internal class DailyClosingReq : IePayRequest
    {
        public string TerminalName { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|051";
        }
    }

    internal class TerminalCheckStateReq : IePayRequest, ICheckStateReq
    {
        public string TerminalName { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|040";
        }
    }

    internal class TerminalReprintSlipReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public int? InvoiceNumber { get; set; }

        public string Encode()
        {
            // A null InvoiceNumber still writes the separator, giving T|045| with an empty last
            // field; the same holds for code 047 below.
            return $"{TerminalName}|045|{InvoiceNumber}";
        }
    }

    internal class GetTransactionDetailsReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public int? InvoiceNumber { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|047|{InvoiceNumber}";
        }
    }

    internal class ePayAuthenticateECRRequest : IePayRequest
    {
        public string TerminalName { get; set; }
        public string AuthToken { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|041|{AuthToken}";
        }
    }

    internal class TerminalPrintTicketReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public string Json { get; set; }

        public string Encode()
        {
            return $"{TerminalName}|046|{Json}";
        }
    }

    internal class TerminalPrintBatchReportReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public BatchReportPrintFormat Format { get; set; }
        public string HostName { get; set; }
        public int? BatchNumber { get; set; }

        public string Encode()
        {
            // Format is written as its numeric enum value, and a null BatchNumber leaves the last
            // field empty.
            return $"{TerminalName}|053|{(int)Format}|{HostName}|{BatchNumber}";
        }
    }

    internal class TerminalPrintXReportReq : IePayRequest
    {
        public string TerminalName { get; set; }
        public BatchReportPrintFormat Format { get; set; }
        public string HostName { get; set; }

        public string Encode()
        {
            // Same as the batch report, but with code 054 and no batch number field.
            return $"{TerminalName}|054|{(int)Format}|{HostName}";
        }
    }
}
