/*
 * Totals for one payment currency and instrument type, broken down into PaymentTotals entries per
 * transaction type.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class TransactionTotals
    {
        public string PaymentCurrency { get; set; } = string.Empty;
        public string PaymentInstrumentType { get; set; } = string.Empty;
        public List<PaymentTotals> PaymentTotals { get; set; } = new List<PaymentTotals>();
    }
}
