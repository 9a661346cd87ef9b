/*
 * Response envelope: an always-present header and nullable payment, reversal and reconciliation
 * bodies; check which one is set before reading it.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class SaleToPOIResponse
    {
        public MessageHeader MessageHeader { get; set; } = new MessageHeader();
        public PaymentResponse? PaymentResponse { get; set; }
        public ReversalResponse? ReversalResponse { get; set; }
        public ReconciliationResponse? ReconciliationResponse { get; set; }
    }
}
