/*
 * Terminal-side data of a response, holding its POITransactionID.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class POIData
    {
        public POITransactionID POITransactionID { get; set; } = new POITransactionID();
    }
}
