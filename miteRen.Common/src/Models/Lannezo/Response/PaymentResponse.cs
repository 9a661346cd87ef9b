/*
 * Payment body of a response: every member starts instantiated, so result, POI data, status and
 * sale data can be read without null checks; receipts start empty.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class PaymentResponse
    {
        public List<PaymentReceipt> PaymentReceipt { get; set; } = new List<PaymentReceipt>();
        public PaymentResult PaymentResult { get; set; } = new PaymentResult();
        public POIData POIData { get; set; } = new POIData();
        public Response Response { get; set; } = new Response();
        public SaleData SaleData { get; set; } = new SaleData();
    }
}
