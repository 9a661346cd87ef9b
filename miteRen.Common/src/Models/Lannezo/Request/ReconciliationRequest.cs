/*
 * Reconciliation body whose type defaults to "SaleReconciliation" unless overwritten.
 */
namespace miteRen.Common.Models.Lannezo.Request
{
    public class ReconciliationRequest
    {
        public string ReconciliationType { get; set; } = "SaleReconciliation";
    }
}
