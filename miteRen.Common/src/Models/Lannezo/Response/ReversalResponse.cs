/*
 * Reversal outcome: terminal transaction data plus the status block.
 */
namespace miteRen.Common.Models.Lannezo.Response
{
    public class ReversalResponse
    {
        public POIData POIData { get; set; } = new POIData();
        public Response Response { get; set; } = new Response();
    }
}
