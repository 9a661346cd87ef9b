/*
 * Totals for one transaction type in a reconciliation: summed amount and transaction count.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class PaymentTotals
    {
        public decimal TransactionAmount { get; set; }
        public int TransactionCount { get; set; }
        public string TransactionType { get; set; } = string.Empty;
    }
}
