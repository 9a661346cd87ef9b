/*
 * Amounts in a payment result: authorized amount, currency text and an optional tip.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class AmountsResp
    {
        public decimal AuthorizedAmount { get; set; }
        public string Currency { get; set; } = string.Empty;
        public decimal? TipAmount { get; set; }
    }
}
