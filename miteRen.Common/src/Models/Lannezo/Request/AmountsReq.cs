/*
 * Requested payment amount with its currency text and an optional tip, null when absent.
 */
namespace miteRen.Common.Models.Lannezo.Request
{
    public class AmountsReq
    {
        public string Currency { get; set; } = string.Empty;
        public decimal RequestedAmount { get; set; }
        public decimal? TipAmount { get; set; }
    }
}
