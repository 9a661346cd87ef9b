/*
 * Holds the payment type text of a request, empty by default.
 */
namespace miteRen.Common.Models.Lannezo.Request
{
    public class PaymentData
    {
        public string PaymentType { get; set; } = string.Empty;
    }
}
