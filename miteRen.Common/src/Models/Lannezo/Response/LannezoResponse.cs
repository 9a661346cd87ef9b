/*
 * Outermost response object, starting with an empty SaleToPOIResponse envelope.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class LannezoResponse
    {
        public SaleToPOIResponse SaleToPOIResponse { get; set; } = new SaleToPOIResponse();
    }
}
