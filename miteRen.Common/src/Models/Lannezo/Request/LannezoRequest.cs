/*
 * Outermost request object; it always starts with an empty SaleToPOIRequest.
 */
namespace miteRen.Common.Models.Lannezo.Request
{
    public class LannezoRequest
    {
        public SaleToPOIRequest SaleToPOIRequest { get; set; } = new SaleToPOIRequest();
    }
}
