/*
 * Outcome of a payment: authorized amounts, instrument data, payment type and receipt tags, all
 * non-null by default, unlike the optional tags in PaymentTransaction.
 */
using miteRen.Common.Models.Lannezo;

namespace miteRen.Common.Models.Lannezo.Response
{
    public class PaymentResult
    {
        public AmountsResp AmountsResp { get; set; } = new AmountsResp();
        public PaymentInstrumentData PaymentInstrumentData { get; set; } = new PaymentInstrumentData();
        public string PaymentType { get; set; } = string.Empty;
        public ProprietaryTags ProprietaryTags { get; set; } = new ProprietaryTags();
    }
}
