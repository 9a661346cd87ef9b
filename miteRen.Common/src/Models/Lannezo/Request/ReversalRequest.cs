/*
 * Reversal body: names the original terminal transaction and carries a free-text reason.
 */
namespace miteRen.Common.Models.Lannezo.Request
{
    public class ReversalRequest
    {
        public OriginalPOITransaction OriginalPOITransaction { get; set; } = new OriginalPOITransaction();
        public string ReversalReason { get; set; } = string.Empty;
    }
}
