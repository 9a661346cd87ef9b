/*
 * Reconciliation body of a response: numeric reconciliation ID, type text, status block and totals
 * grouped per currency and instrument type.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class ReconciliationResponse
    {
        public int POIReconciliationID { get; set; }
        public string ReconciliationType { get; set; } = string.Empty;
        public Response Response { get; set; } = new Response();
        public List<TransactionTotals> TransactionTotals { get; set; } = new List<TransactionTotals>();
    }
}
