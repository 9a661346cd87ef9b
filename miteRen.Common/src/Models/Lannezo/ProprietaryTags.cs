/*
 * Card-payment receipt details as plain fields: strings start empty and both flags false.
 * PaymentResult always carries an instance, while PaymentTransaction leaves it null unless one is
 * assigned.
 */
namespace miteRen.Common.Models.Lannezo
{
    public class ProprietaryTags
    {
        public string Aid { get; set; } = string.Empty;
        public string ApplicationName { get; set; } = string.Empty;
        public string AuthorizationCode { get; set; } = string.Empty;
        public string Brand { get; set; } = string.Empty;
        public string CardPresentationMethod { get; set; } = string.Empty;
        public string ReceiptDate { get; set; } = string.Empty;
        public string SequenceNumber { get; set; } = string.Empty;
        public string TerminalId { get; set; } = string.Empty;
        public bool SignatureRequired { get; set; }
        public bool PrintReceipt { get; set; }
    }
}
