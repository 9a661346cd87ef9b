/*
 * Records one POS terminal exchange: the terminal, when it happened, the amount, transaction id,
 * card name, error text and id, and the slip text, with each string defaulting to empty.
 */
using miteRen.Common.Enumerations;

namespace miteRen.Common.DTOs.Document.Invoice
{
    public class PosTerminalLogDto
    {
        public POSTerminal POSTerminal { get; set; }
        public DateTime? When { get; set; }
        public decimal? Amount { get; set; }
        public string TransactionId { get; set; } = string.Empty;
        public string CardName { get; set; } = string.Empty;
        public string Error { get; set; } = string.Empty;
        public string ErrorId { get; set; } = string.Empty;
        public string Slip { get; set; } = string.Empty;
    }
}
