/*
 * Request envelope: a header that always exists plus payment, reversal and reconciliation bodies
 * that stay null until set.
 */
namespace miteRen.Common.Models.Lannezo.Request
{
    public class SaleToPOIRequest
    {
        public MessageHeader MessageHeader { get; set; } = new MessageHeader();
        public PaymentRequest? PaymentRequest { get; set; }
        public ReversalRequest? ReversalRequest { get; set; }
        public ReconciliationRequest? ReconciliationRequest { get; set; }
    }
}
