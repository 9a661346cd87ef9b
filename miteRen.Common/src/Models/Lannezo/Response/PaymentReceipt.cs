/*
 * One receipt of a payment response: qualifier text, printable content and whether a signature is
 * required.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class PaymentReceipt
    {
        public string DocumentQualifier { get; set; } = string.Empty;
        public OutputContent OutputContent { get; set; } = new OutputContent();
        public bool RequiredSignatureFlag { get; set; }
    }
}
