/*
 * Sale-side identity of a transaction: SaleData wraps a SaleTransactionID that holds the timestamp
 * and transaction ID as strings.
 */
namespace miteRen.Common.Models.Lannezo
{
    public class SaleData
    {
        public SaleTransactionID SaleTransactionID { get; set; } = new SaleTransactionID();
    }

    public class SaleTransactionID
    {
        public string TimeStamp { get; set; } = string.Empty;
        public string TransactionID { get; set; } = string.Empty;
    }
}
