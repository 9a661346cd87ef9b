/*
 * Instrument type text of a payment, with its card data always instantiated.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class PaymentInstrumentData
    {
        public CardData CardData { get; set; } = new CardData();
        public string PaymentInstrumentType { get; set; } = string.Empty;
    }
}
