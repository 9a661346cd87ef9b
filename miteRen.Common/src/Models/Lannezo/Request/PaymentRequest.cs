/*
 * Payment body of a request: transaction amounts and sale identifiers start populated, while
 * PaymentData stays null unless assigned.
 */
using miteRen.Common.Models.Lannezo;

namespace miteRen.Common.Models.Lannezo.Request
{
    public class PaymentRequest
    {
        public PaymentData? PaymentData { get; set; }
        public PaymentTransaction PaymentTransaction { get; set; } = new PaymentTransaction();
        public SaleData SaleData { get; set; } = new SaleData();
    }
}
