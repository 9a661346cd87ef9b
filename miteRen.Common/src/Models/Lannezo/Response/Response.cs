/*
 * Status block shared by payment, reversal and reconciliation responses: result, error condition
 * and additional text.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class Response
    {
        public string Result { get; set; } = string.Empty;
        public string ErrorCondition { get; set; } = string.Empty;
        public string AdditionalResponse { get; set; } = string.Empty;
    }
}
