/*
 * Points a reversal at an earlier terminal transaction through its POITransactionID.
 */
namespace miteRen.Common.Models.Lannezo.Request
{
    public class OriginalPOITransaction
    {
        public POITransactionID POITransactionID { get; set; } = new POITransactionID();
    }
}
